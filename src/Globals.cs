namespace Zenvelia
{
    /// <summary>
    /// Holds the running add-in and the factory that Outlook handed to it.
    /// </summary>
    internal sealed class Globals
    {
        internal static ThisAddIn ThisAddIn { get; set; }

        internal static Microsoft.Office.Tools.Outlook.Factory Factory { get; set; }
    }
}
