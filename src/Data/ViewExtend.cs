/*
 * Creates a share through ZenveliaApiResult and puts its link into the Outlook mail of the held
 * NextObject. For file shares it first uploads the object's files with FileTransfer into a dated
 * upload folder, passing that transfer's progress and per-file events on through this class's
 * events. Start returns false when a file share lacks a link or files, fails to upload, or is
 * canceled, and true otherwise.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using Zenvelia.Data.Logging;
using Zenvelia.Forms;
using Exception = System.Exception;
using File = System.IO.File;

namespace Zenvelia.Data
{
    public class ViewExtend
    {
        private NextObject _no;

        private FileTransfer _ft;

        public ViewExtend(NextObject no) { _no = no; }

        public event EventHandler<ProgressEventArgs> FileTransferProgress;

        public event EventHandler<CurrentFileEventArgs> FileDone;

        public async Task<bool> Start(NextType _type)
        {
            bool flag = false;
            // When OverridePP is true it decides alone; otherwise DefaultEnforcePassword decides,
            // and a missing password is filled by Password.Generate.
            if (DynamicSettings.Settings.OverridePP == true ? DynamicSettings.Settings.OverridePP : DynamicSettings.Settings.DefaultEnforcePassword)
            {
                if (!string.IsNullOrEmpty(_no.Password))
                {
                    flag = true;
                }
                else
                {
                    _no.Password = Password.Generate();
                    flag = true;
                }
            }
            else
            {
                flag = true;
            }
            if (flag)
            {
                ZenveliaApiResult apiResult = new ZenveliaApiResult(DynamicSettings.Settings.Url,
                    DynamicSettings.Settings.WebDav, DynamicSettings.Settings.Username, DynamicSettings.Settings.Password);

                // The share is created under this name, and for file shares the upload target is
                // then built from it below the dated path.
                string uniqueName = UniqueFileName.Create();

                string url = await Task.Run(() =>
                {
                    return apiResult.CreateShare(uniqueName, _no.Password, _no.ExpirationDate, _type);
                });

                _no.ShareUrl = url;

                if (_type == NextType.ShareFolder)
                {
                    OutlookMail om = new OutlookMail(_no);
                    om.InsertMail(NextType.ShareFolder);
                }
                else if (_type == NextType.ShareFiles)
                {
                    if (!string.IsNullOrEmpty(_no.ShareUrl) && _no.Files != null && _no.Files.Count() != 0)
                    {
                        string recentdate = DateTime.Now.ToString("yyyyMMdd");

                        // including the upload folder
                        string path = string.Format("{0}{1}/", "/Outlook/Upload-Files/", recentdate);
                        // The upload URL is Url, "/", WebDav, then "/Outlook/Upload-Files/",
                        // today's date as yyyyMMdd, "/" and the unique name.
                        uniqueName = string.Format("{0}{1}", path, uniqueName);

                        _ft = new FileTransfer(string.Format("{0}/{1}{2}", DynamicSettings.Settings.Url, DynamicSettings.Settings.WebDav, uniqueName),
                            DynamicSettings.Settings.Username,
                            DynamicSettings.Settings.Password, _no.Files);

                        // The handlers attached to this class's events at this moment are added as
                        // delegate values, so handlers subscribed later are not forwarded to this
                        // transfer.
                        _ft.FileProgress += FileTransferProgress;
                        _ft.FileDoneProgress += FileDone;

                        bool uploaded = await Task.Run(() => _ft.Start());
                        // A failed upload puts no link into the mail.
                        if (!uploaded && !FileUpload.IsCanceled) { return false; }

                        // The mail is still filled after a canceled upload; the cancel only turns
                        // the result below into false.
                        OutlookMail om = new OutlookMail(_no);
                        om.InsertMail(NextType.ShareFiles);

                        if (FileUpload.IsCanceled) { return false; }
                        return true;
                    }
                    return false;
                }
            }
            return true;
        }
    }
}
