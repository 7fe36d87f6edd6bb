using System;
using Microsoft.Office.Interop.Outlook;
using Zenvelia.Data;

namespace Zenvelia
{
    /// <summary>
    /// The add-in's start: Outlook creates this class and starts it.
    /// </summary>
    public class ThisAddIn : Microsoft.Office.Tools.Outlook.OutlookAddInBase
    {
        /// <summary>
        /// The mail of the compose window that opened last; the ribbon hands it to the panels.
        /// </summary>
        public static MailItem theCurrentMail;

        public ThisAddIn(Microsoft.Office.Tools.Outlook.Factory factory)
        {
            Globals.Factory = factory;
            Globals.ThisAddIn = this;
            this.Startup += ThisAddIn_Startup;
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            DynamicSettings.GetSettings();
            Language.Init(DynamicSettings.Settings.SetLanguage);
            Application.Inspectors.NewInspector += Inspectors_NewInspector;
        }

        private void Inspectors_NewInspector(Inspector inspector)
        {
            if (inspector.CurrentItem is MailItem mail)
            {
                theCurrentMail = mail;
            }
        }
    }
}
