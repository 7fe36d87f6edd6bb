using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Microsoft.Office.Interop.Outlook;

namespace Zenvelia.Data
{
    /// <summary>
    /// The state of one share, handed from the ribbon to the panels and on to ViewExtend.
    /// </summary>
    public class NextObject
    {
        public MailItem CurrentMail { get; set; }
        public string ShareUrl { get; set; }
        public string Password { get; set; }
        public List<string> Files { get; set; }
        /// <summary>
        /// A default DateTime means no expiration date has been picked.
        /// </summary>
        public DateTime ExpirationDate { get; set; }
        public Forms.MainWindow TempFileUpload { get; set; }
        public Forms.MainWindow TempShareFolder { get; set; }
        public BitmapImage Logo { get; set; }
    }
}
