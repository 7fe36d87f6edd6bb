// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook), the host program that
// loads the add-in. Only the members the add-in calls; the host's part, opening a compose window,
// is left to the caller through Inspectors.Open.
namespace Microsoft.Office.Interop.Outlook
{
    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);

    public class Application
    {
        public Inspectors Inspectors { get; } = new Inspectors();
    }

    public class Inspectors
    {
        public event InspectorsEvents_NewInspectorEventHandler NewInspector;

        /// <summary>
        /// Opens a window on the item, as Outlook does for a new mail, and raises NewInspector.
        /// </summary>
        public void Open(object item)
        {
            NewInspector?.Invoke(new Inspector { CurrentItem = item });
        }
    }

    public class Inspector
    {
        public object CurrentItem { get; set; }
    }

    public class MailItem
    {
        public string HTMLBody { get; set; } = "";
    }
}
