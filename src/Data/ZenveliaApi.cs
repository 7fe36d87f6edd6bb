/*
 * Sends authenticated HTTP requests to a server's OCS endpoints for capabilities, the theming logo
 * and file shares, and returns each response body as a string. The constructors store the base
 * URL, the credentials and optional share settings. ExecuteApi picks a path and form fields from
 * the request kind and hands them to HttpGet or HttpPost, which both lead into one HttpRequest
 * overload. That overload reuses one cookie container across calls on the same instance and masks
 * the password field in its log. It returns null on any exception raised inside its try block.
 */
using Zenvelia.Data.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Zenvelia.Data
{
    public class ZenveliaApi : IDisposable
    {
        /// <summary>
        /// Created on the first request and then kept, so cookies set by the server go out again on
        /// later calls of the same instance.
        /// </summary>
        private CookieContainer _cookieContainer;
        private string zenveliaUrl;
        private string username;
        private string password;
        /// <summary>
        /// Share settings stay null unless a longer constructor supplies them, and ExecuteApi sends
        /// them as form fields.
        /// </summary>
        private string sharePassword;
        private string sharePath;
        /// <summary>
        /// Passed through unchanged. FileSharing and PublicUpload omit it when it is null, empty or
        /// the literal 00010101, while SetExpiration always sends it.
        /// </summary>
        private string shareExpirationDate;

        public ZenveliaApi(string zenveliaUrl, string username, string password)
        {
            this.zenveliaUrl = zenveliaUrl;
            this.username = username;
            this.password = password;
            this.sharePassword = null;
            this.sharePath = null;
            this.shareExpirationDate = null;
        }

        /// <summary>
        /// The expiration date stays null here, so FileSharing and PublicUpload send no expireDate
        /// field.
        /// </summary>
        public ZenveliaApi(string zenveliaUrl, string username, string password, string sharePassword, string sharePath)
        {
            this.zenveliaUrl = zenveliaUrl;
            this.username = username;
            this.password = password;
            this.sharePassword = sharePassword;
            this.sharePath = sharePath;
            this.shareExpirationDate = null;
        }

        public ZenveliaApi(string zenveliaUrl, string username, string password, string sharePassword, string sharePath, string shareExpirationDate)
        {
            this.zenveliaUrl = zenveliaUrl;
            this.username = username;
            this.password = password;
            this.sharePassword = sharePassword;
            this.sharePath = sharePath;
            this.shareExpirationDate = shareExpirationDate;
        }

        /// <summary>
        /// Clears the URL, credentials and share settings, but leaves the cookie container in
        /// place.
        /// </summary>
        public void Dispose()
        {
            username = null;
            password = null;
            sharePassword = null;
            sharePath = null;
            shareExpirationDate = null;
            zenveliaUrl = null;
        }

        public string ExecuteApi(ApiRequest.Type type)
        {
            // Starting fields for the share calls, which Capabilities and GetLogo ignore. A null
            // path or password is later sent as an empty value.
            var parameters = new Dictionary<string, string>()
            {
                {"path", sharePath},
                {"password", sharePassword },
                {"shareType", "3"}
            };

            switch (type)
            {
                case ApiRequest.Type.Capabilities:
                    return HttpGet(string.Format("{0}{1}", zenveliaUrl, "/ocs/v2.php/cloud/capabilities"));
                case ApiRequest.Type.FileSharing:

                    if (!string.IsNullOrEmpty(shareExpirationDate) && shareExpirationDate != "00010101")
                    {
                        parameters.Add("expireDate", shareExpirationDate);
                    }

                    return HttpPost(string.Format("{0}{1}", zenveliaUrl, "/ocs/v1.php/apps/files_sharing/api/v1/shares"), parameters);
                case ApiRequest.Type.SetExpiration:
                    // Clear drops path, password and shareType, so the body carries only
                    // expireDate. A null date is then sent as an empty value.
                    parameters.Clear();
                    parameters.Add("expireDate", shareExpirationDate);
                    return HttpPost(string.Format("{0}{1}", zenveliaUrl, "/ocs/v1.php/apps/files_sharing/api/v1/shares"), parameters);
                case ApiRequest.Type.PublicUpload:
                    // Same fields as FileSharing, plus publicUpload=true.
                    parameters.Add("publicUpload", "true");

                    if (!string.IsNullOrEmpty(shareExpirationDate) && shareExpirationDate != "00010101")
                    {
                        parameters.Add("expireDate", shareExpirationDate);
                    }

                    return HttpPost(string.Format("{0}{1}", zenveliaUrl, "/ocs/v1.php/apps/files_sharing/api/v1/shares"), parameters);
                case ApiRequest.Type.GetLogo:
                    return HttpGet(string.Format("{0}{1}", zenveliaUrl, "/index.php/apps/theming/logo"));
            }

            // Reached only for a value outside the enum's members, and returns null just as a
            // failed request does.
            return null;
        }

        private string HttpPost(string url, Dictionary<string, string> content)
        {
            return HttpRequest(url, "POST", content);
        }

        private string HttpGet(string url)
        {
            return HttpRequest(url, "GET");
        }

        private string HttpRequest(string url, string method)
        {
            return HttpRequest(url, method, null);
        }

        /// <summary>
        /// Builds one request with Basic credentials and the shared cookies, writes a form body
        /// only when content has entries, and returns the decoded response body or null.
        /// </summary>
        private string HttpRequest(string url, string method, Dictionary<string, string> content)
        {
            string contentString = "NULL";
            // Used for logging only: pairs are joined with ';' and the "password" value is
            // replaced, so {path=/x, password=p} logs as "path=/x;password=***". With no content
            // the log shows NULL.
            if (content != null && content.Count() != 0) contentString = string.Join(";", content.Select(x => x.Key + "=" + (x.Key == "password" ? "***" : x.Value)).ToArray());

            Logger.TraceLine("URL REQUEST: " + url + " - METHOD: " + method + " - CONTENT: " + contentString);

            if (_cookieContainer == null)
            {
                _cookieContainer = new CookieContainer();
            }

            // SecurityProtocol is a static setting, so setting it before each request also affects
            // every other request in the process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = _cookieContainer;

            var svcCredentials = System.Convert.ToBase64String(System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(username + ":" + password));

            request.Headers.Add("Authorization", "Basic " + svcCredentials);
            request.Headers.Add("OCS-APIRequest", "true");
            request.Proxy = WebRequest.GetSystemWebProxy();
            request.PreAuthenticate = true;
            // 5000 ms applies to GetRequestStream and GetResponse, so a slow server ends in the
            // catch and returns null.
            request.Timeout = 5000;
            request.ServicePoint.MaxIdleTime = 5000;
            request.ServicePoint.ConnectionLimit = 10;
            request.Method = method;

            // Writing the body and reading the response both happen in here. An error status makes
            // GetResponse throw a WebException, so it also returns null rather than a body.
            try
            {
                if (content != null && content.Count > 0)
                {
                    request.ContentType = "application/x-www-form-urlencoded";

                    var postData = "";
                    // Joins pairs as key=value with '&' between them and none after the last. Only
                    // values are escaped, so "/a b" becomes "%2Fa%20b", while keys are sent as
                    // written.
                    for (var i = 0; i < content.Count; i++)
                    {
                        var pair = content.ElementAt(i);
                        var value = Uri.EscapeDataString(pair.Value ?? string.Empty);
                        if (i == content.Count - 1)
                        {
                            postData = postData + pair.Key + "=" + value;
                        }
                        else
                        {
                            postData = postData + pair.Key + "=" + value + "&";
                        }
                    }

                    Logger.TraceLine("Content: " + contentString);

                    // ASCII is enough because EscapeDataString leaves only ASCII characters in the
                    // values.
                    byte[] data = Encoding.ASCII.GetBytes(postData);
                    request.ContentLength = data.Length;

                    // Inside the try, so a connection failure here returns null like any other failure.
                    Stream requestStream = request.GetRequestStream();
                    requestStream.Write(data, 0, data.Length);
                    requestStream.Close();
                }

                // Get the response.
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    // Get the stream containing content returned by the server.
                    var characterSet = response.CharacterSet;

                    using (var dataStream = response.GetResponseStream())
                    {
                        // Open the stream using a StreamReader for easy access.
                        if (!string.IsNullOrEmpty(characterSet))
                        {
                            // Uses the charset from the response header. An unknown name makes
                            // GetEncoding throw, which also ends in a null result.
                            Encoding encode = System.Text.Encoding.GetEncoding(characterSet);
                            using (var reader = new StreamReader(dataStream, encode))
                            {
                                // Read the content.
                                var responseFromServer = reader.ReadToEnd();
                                Logger.TraceLine("Result: " + responseFromServer);
                                return responseFromServer;
                            }
                        }
                        else
                        {
                            // With no charset given, StreamReader reads UTF-8 unless a byte order
                            // mark names another encoding.
                            using (var reader = new StreamReader(dataStream))
                            {
                                // Read the content.
                                var responseFromServer = reader.ReadToEnd();
                                Logger.TraceLine("Result: " + responseFromServer);
                                return responseFromServer;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, and the caller gets null whether the cause was the
                // network or an error status.
                Logger.TraceLine(e.Message);
                return null;
            }
            finally
            {
                // Forces a full collection after every request, both on return and on failure.
                GC.Collect();
            }
        }
    }
}
