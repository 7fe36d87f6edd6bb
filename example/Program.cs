// Does Outlook's part, through the stand-ins in stubs/, and no more: starts the add-in, opens one
// compose mail, shows the ribbon and presses the button named on the command line:
//   mono Example.exe [Settings|ShareFiles|SharePublicFolder|ShareFilesMessage|SharePublicFolderMessage]
using System;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Zenvelia;
using Zenvelia.Data;

namespace Example
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // The first argument gets "bt" put in front, so "ShareFiles" presses btShareFiles;
            // with no argument the Settings button is pressed, and any further arguments are
            // ignored.
            string buttonName = "bt" + (args.Length > 0 ? args[0] : "Settings");
            // This is counted before Start, because the message printed after Start treats an
            // empty registry as a first start.
            bool firstStart = new UserRegistry().ItemCount() == 0;

            var outlook = new Application();
            var addIn = new ThisAddIn(new Microsoft.Office.Tools.Outlook.Factory());
            // Start raises Startup, which loads the settings and the language and hooks
            // NewInspector; the lines below read both, so they must follow this call.
            addIn.Start(outlook);
            Console.WriteLine(firstStart ? "Settings: written to the registry on first start" : "Settings: read from the registry");
            Console.WriteLine("Server: " + DynamicSettings.Settings.Url + ", SetupState " + DynamicSettings.Settings.SetupState);
            Console.WriteLine("Language: " + DynamicSettings.Settings.SetLanguage + " (the ribbon's group reads \"" + Language.Translations.gpUpload + "\")");

            var mail = new MailItem { HTMLBody = "<p>Hello, the files are below.</p>" };
            // Opening the mail raises NewInspector, and the add-in's handler stores the mail in
            // theCurrentMail; the check on the next line compares references.
            outlook.Inspectors.Open(mail);
            Console.WriteLine("Compose mail opened: " + (ThisAddIn.theCurrentMail == mail ? "the add-in follows it" : "the add-in missed it"));

            // step names the stage reached, so that the catch can report which stage needed WPF.
            string step = "creating the ribbon";
            try
            {
                var ribbon = new MainRibbon();
                step = "loading the ribbon";
                ribbon.RaiseLoad();
                step = "pressing " + buttonName;
                // If no button has this name, First throws, and that exception passes the filter
                // below, since its message names no WPF assembly.
                ribbon.Tabs.SelectMany(t => t.Groups).SelectMany(g => g.Items).First(b => b.Name == buttonName).RaiseClick();
                Console.WriteLine("Ribbon: loaded, " + buttonName + " pressed");
            }
            catch (System.Exception ex) when (NeedsWpf(ex))
            {
                Console.WriteLine("Stopped " + step + ": it needs WPF (" + ex.GetType().Name + "), which runs only on Windows.");
            }
        }

        private static bool NeedsWpf(System.Exception ex)
        {
            // Each inner exception is checked too, so a WPF assembly name in the message of any
            // wrapped exception also counts.
            for (; ex != null; ex = ex.InnerException)
            {
                if (ex.Message.Contains("PresentationFramework") || ex.Message.Contains("PresentationCore") || ex.Message.Contains("WindowsBase"))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
