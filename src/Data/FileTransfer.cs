using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenvelia.Data.Logging;
using Zenvelia.Forms;
using System.Net;
using System.Text;
using System.IO;

namespace Zenvelia.Data
{
    /// <summary>
    /// Class FileTransfer.
    /// </summary>
    public class FileTransfer
    {
        /// <summary>
        /// The URL
        /// </summary>
        private string Url;
        /// <summary>
        /// The files
        /// </summary>
        private List<string> Files;
        /// <summary>
        /// The username
        /// </summary>
        private string Username;
        /// <summary>
        /// The password
        /// </summary>
        private string Password;
        /// <summary>
        /// The segments
        /// </summary>
        private int segments = 0;
        /// <summary>
        /// The segment
        /// </summary>
        private int segment = 0;

        /// <summary>
        /// Occurs when [file progress].
        /// </summary>
        public event EventHandler<ProgressEventArgs> FileProgress;
        /// <summary>
        /// Occurs when [file done progress].
        /// </summary>
        public event EventHandler<CurrentFileEventArgs> FileDoneProgress;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileTransfer"/> class.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="files">The files.</param>
        public FileTransfer(string url, string username, string password, List<string> files)
        {
            Url = url;
            Files = files;
            Username = username;
            Password = password;
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public async Task<bool> Start()
        {
            // Segment total covers every file up front so one progress scale spans the whole
            // batch; each 16384-byte chunk is one segment, so a 40000-byte file adds 2 (integer
            // division drops the remainder).
            foreach (var file in Files)
            {
                FileInfo oFile = new FileInfo(file);
                long fileInBytes = oFile.Length;
                segments += Convert.ToInt32(fileInBytes / 16384);
            }

            Logger.TraceLine("segments: " + segments);

            // Files all under 16384 bytes give a total of zero; forcing 1 keeps the percentage
            // division from dividing by zero.
            if (segments == 0) segments = 1;

            // Set when any file fails, so the batch does not report success.
            bool failed = false;

            // The segment counter is never reset between files, so progress keeps climbing across
            // the batch rather than restarting per file.
            for (var i = 0; i < Files.Count; i++)
            {
                // A cancel flag set elsewhere is checked before each file; files after the cancel
                // are skipped but the loop still runs to the end.
                if (FileUpload.IsCanceled == false)
                {
                    await Task.Run(() =>
                    {
                        // The handler runs on a pool thread, so subscribers that touch UI controls
                        // must marshal back themselves.
                        OnFileDone(new CurrentFileEventArgs(i, true));
                    });
                    
                    System.Threading.Thread.Sleep(1000);

                    // A failed file does not stop the batch, but makes the return value false.
                    failed |= TransferFile(Files[i]);
                    
                    // Set file counter
                    await Task.Run(() =>
                    {
                        OnFileDone(new CurrentFileEventArgs(i, true));
                    });
                }
            }

            // Progress is only pushed to 100 once the whole batch finished without cancel; during
            // transfer it is capped at 99.
            if (FileUpload.IsCanceled == false)
            {
                Task.Run(() =>
                {
                    OnFileProgress(new ProgressEventArgs(100));
                });
                // This returns true only when no cancel was raised and every file was uploaded.
                return !failed;
            }

            return false;
        }

        /// <summary>
        /// Transfers the file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns><c>true</c> if the transfer failed, <c>false</c> otherwise.</returns>
        private bool TransferFile(string filePath)
        {
            // Returns true when an exception occurred, false otherwise.
            Logger.TraceLine("File - Transferring: " + filePath);
            var filename = Path.GetFileName(filePath);

            int connectionLimit = ServicePointManager.DefaultConnectionLimit;

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // The target URL is the base URL plus the escaped file name, so two files with the same
            // name in different folders go to the same remote path.
            var request = (HttpWebRequest)WebRequest.Create(string.Format("{0}/{1}", Url, Uri.EscapeDataString(filename)));
            Logger.TraceLine(string.Format("File PUT: {0}/{1}", Url, filename));

            // Basic credentials are sent on every request; ISO-8859-1 means characters outside
            // Latin-1 in the user name or password will not survive encoding.
            var svcCredentials = Convert.ToBase64String(System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(Username + ":" + Password));

            request.Headers.Add("Authorization", "Basic " + svcCredentials);
            request.Headers.Add("OCS-APIRequest", "true");
            request.PreAuthenticate = true;
            request.Proxy = WebRequest.GetSystemWebProxy();
            request.Method = "PUT";
            // Overwrite T replaces an existing remote file of the same name instead of failing.
            request.Headers.Add("Overwrite", "T");
            request.ContentType = "text/plain";
            // No timeout, so a stalled connection can block this thread indefinitely during large
            // uploads.
            request.Timeout = -1;
            request.AllowWriteStreamBuffering = true;
            request.ServicePoint.ConnectionLimit = 10;
            request.ServicePoint.MaxIdleTime = 5000;
            request.ServicePoint.ConnectionLeaseTimeout = 5000;
            // Chunked transfer encoding lets the body stream without a known Content-Length.
            request.SendChunked = true;
            FileInfo oFile = new FileInfo(filePath);
            bool failed = false;

            try
            {
                using (var fileStream = oFile.OpenRead())
                {
                    byte[] tempBuffer = new byte[16384];
                    int bytesRead = 0;
                    using (Stream stream = request.GetRequestStream())
                    {
                        if (stream == null) return false;
                        // Each pass moves at most one 16384-byte buffer, matching the segment size
                        // used to count the total.
                        while ((bytesRead = fileStream.Read(tempBuffer, 0, tempBuffer.Length)) > 0)
                        {
                            // After cancel the loop keeps reading the file but writes nothing, and
                            // the request is aborted below, so the server keeps its old file.
                            if (FileUpload.IsCanceled == false)
                            {
                                stream.Write(tempBuffer, 0, bytesRead);
                                segment++;

                                Logger.TraceLine(String.Format("tempBuffer {0}, bytesRead {1}, segment {2}, segments {3}", tempBuffer, bytesRead, segment, segments));

                                // Example: segment 30 of 120 gives 25; the multiply happens first
                                // so integer division does not round everything to zero.
                                int progress = (segment * 100) / segments;
                                // Capped at 99 because the final 100 is raised only by Start after
                                // all files finish.
                                if (progress > 99) progress = 99;
                                // Raised in order on this thread, so a late 99 cannot follow the 100.
                                OnFileProgress(new ProgressEventArgs(progress));
                            }
                        }
                        if (FileUpload.IsCanceled) request.Abort();
                        stream.Close();
                    }
                }
                // An error status from the server, such as a refused login, throws here and counts
                // as a failure.
                request.GetResponse().Close();
            }
            catch (Exception ex)
            {
                Logger.TraceLine((ex.InnerException ?? ex).ToString());
                failed = true;
            }
            finally
            {
                System.Threading.Thread.Sleep(500);
                // Abort runs in every case; after a read response it has nothing left to stop.
                request.Abort();
            }

            return failed;
        }


        /// <summary>
        /// Raises the <see cref="E:FileProgress" /> event.
        /// </summary>
        /// <param name="e">The <see cref="ProgressEventArgs" /> instance containing the event data.</param>
        protected virtual void OnFileProgress(ProgressEventArgs e)
        {
            FileProgress?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the <see cref="E:FileDoneProgress" /> event.
        /// </summary>
        /// <param name="e">The <see cref="CurrentFileEventArgs" /> instance containing the event data.</param>
        protected virtual void OnFileDone(CurrentFileEventArgs e)
        {
            FileDoneProgress?.Invoke(this, e);
        }
    }
}
