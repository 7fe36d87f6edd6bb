using System;

namespace Zenvelia.Data
{
    /// <summary>
    /// Puts the share's link, password and expiry into the mail being written.
    /// </summary>
    public class OutlookMail
    {
        private NextObject _no;

        public OutlookMail(NextObject no) { _no = no; }

        public void InsertMail(NextType type)
        {
            string template = type == NextType.ShareFolder ? DynamicSettings.Settings.ShareFolderHtml : DynamicSettings.Settings.UploadFilesHtml;
            // A default DateTime means no expiry date was picked, and the line stays empty.
            string expiration = _no.ExpirationDate == default(DateTime) ? "" : _no.ExpirationDate.ToShortDateString();
            // The share goes in front, so what the user already wrote stays below it.
            _no.CurrentMail.HTMLBody = string.Format(template, _no.ShareUrl, _no.Password, expiration) + _no.CurrentMail.HTMLBody;
        }
    }
}
