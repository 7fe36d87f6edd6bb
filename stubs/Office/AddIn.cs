// Stand-in for the VSTO add-in runtime (Microsoft.Office.Tools.Outlook): the base that Outlook
// starts an add-in through, and the factory it hands to it.
using System;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools.Outlook
{
    public class Factory
    {
        public RibbonFactory GetRibbonFactory() { return new RibbonFactory(); }
    }

    public class OutlookAddInBase
    {
        public Microsoft.Office.Interop.Outlook.Application Application { get; private set; }

        public event EventHandler Startup;

        /// <summary>
        /// Hands the add-in the running Outlook and raises Startup, as Outlook does when it loads it.
        /// </summary>
        public void Start(Microsoft.Office.Interop.Outlook.Application application)
        {
            Application = application;
            Startup?.Invoke(this, EventArgs.Empty);
        }
    }
}
