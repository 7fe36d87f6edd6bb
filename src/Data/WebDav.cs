/*
 * Sends single WebDAV requests with Basic credentials and reports success as a bool, used to make
 * a directory only when it does not already answer. The cookie container is created on first use
 * and kept, so cookies from one request go with later ones from the same instance.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Zenvelia.Data.Logging;
using Exception = System.Exception;
using WebRequest = System.Net.WebRequest;

namespace Zenvelia.Data
{
    public class WebDav
    {
        private string _ZenveliaUrl { get; set; }
        private string _WebDavPart { get; set; }
        private string _Username { get; set; }
        private string _Password { get; set; }

        private CookieContainer _cookieContainer;

        public WebDav(string zenveliaurl, string webdavpart, string username, string password)
        {
            _ZenveliaUrl = zenveliaurl;
            _WebDavPart = webdavpart;
            _Username = username;
            _Password = password;
        }

        /// <summary>
        /// A successful PROPFIND means the path exists and returns false without MKCOL; any
        /// PROPFIND failure leads to MKCOL, whose outcome is returned.
        /// </summary>
        public bool ExecuteCreateDir(string addition, string path)
		{
            if (!WebDavCmd(addition, path, "PROPFIND"))
			{
				return WebDavCmd(addition, path, "MKCOL");
			}
			return false;
		}

        private bool WebDavCmd(string addition, string path, string webdavcmd)
        {
            // With URL "A", part "B", addition "/C" and path "D", the request goes to "A/BC/D".
            string requestUrl = string.Format("{0}/{1}{2}/{3}", _ZenveliaUrl, _WebDavPart, addition, path);

            Logger.TraceLine("WebDavCmd: " + requestUrl + " - Command: " + webdavcmd);

            if (_cookieContainer == null)
            { 
                _cookieContainer = new CookieContainer();
            }

            // This sets TLS 1.2 for later ServicePointManager connections across the whole
            // process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            var wrWebDAV = WebRequest.Create(requestUrl) as HttpWebRequest;
            wrWebDAV.CookieContainer = _cookieContainer;
            var svcCredentials = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(_Username + ":" + _Password));
            wrWebDAV.Headers.Add("Authorization", "Basic " + svcCredentials);
            wrWebDAV.Proxy = WebRequest.GetSystemWebProxy();
            wrWebDAV.PreAuthenticate = true;
            wrWebDAV.ServicePoint.MaxIdleTime = 5000;
            wrWebDAV.ServicePoint.ConnectionLimit = 10;
            wrWebDAV.Method = webdavcmd;

            // GetResponse throws for error statuses and network faults, so each failure becomes
            // false.
            try
            {
                ((HttpWebResponse)wrWebDAV.GetResponse()).Close();
                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceLine(ex.Message);
                return false;
            }
            finally
            {
                GC.Collect();
            }
        }
    }
}
