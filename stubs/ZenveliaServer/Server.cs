// Stand-in for the Zenvelia server: the OCS capabilities and share API and WebDAV on a folder on
// disk, for one account by Basic authentication, on System.Net.HttpListener.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace ZenveliaServer
{
    public class Server : IDisposable
    {
        private const string WebDavRoot = "remote.php/webdav";

        private readonly ServerOptions _options;
        private readonly HttpListener _listener = new HttpListener();

        public Server(ServerOptions options)
        {
            _options = options;
            _listener.Prefixes.Add(options.Prefix);
        }

        /// <summary>
        /// The shares made so far; lock on the list to read it while the server runs.
        /// </summary>
        public List<Share> Shares { get; } = new List<Share>();

        public void Start()
        {
            Directory.CreateDirectory(_options.Root);
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was closed.
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                if (!Authorized(request))
                {
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"Zenvelia\"");
                    Answer(response, 401, null);
                    return;
                }

                // Repeated slashes count as one: the add-in builds paths such as
                // ".../Outlook/Public-Share//20240115".
                string path = Regex.Replace(Uri.UnescapeDataString(request.RawUrl.Split('?')[0]), "/+", "/");
                if (path.StartsWith("/" + WebDavRoot + "/") || path == "/" + WebDavRoot)
                {
                    WebDav(request, response, path.Substring(WebDavRoot.Length + 1));
                }
                else if (request.HttpMethod == "GET" && path == "/ocs/v2.php/cloud/capabilities")
                {
                    Answer(response, 200, Capabilities());
                }
                else if (request.HttpMethod == "POST" && path == "/ocs/v1.php/apps/files_sharing/api/v1/shares")
                {
                    Answer(response, 200, CreateShare(request));
                }
                else
                {
                    Answer(response, 404, null);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                response.Abort();
            }
        }

        private bool Authorized(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"] ?? "";
            if (!header.StartsWith("Basic "))
            {
                return false;
            }
            string credentials = Encoding.GetEncoding("ISO-8859-1").GetString(Convert.FromBase64String(header.Substring(6)));
            return credentials == _options.User + ":" + _options.Password;
        }

        private static void Answer(HttpListenerResponse response, int status, string body)
        {
            response.StatusCode = status;
            if (body != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(body);
                response.ContentType = "text/xml; charset=utf-8";
                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
            }
            response.Close();
        }

        private static string Flag(bool on)
        {
            // The add-in counts any non-empty value as on.
            return on ? "1" : "";
        }

        private static string Ocs(string status, int statusCode, string message, XElement data)
        {
            var ocs = new XElement("ocs",
                new XElement("meta",
                    new XElement("status", status),
                    new XElement("statuscode", statusCode),
                    new XElement("message", message)),
                data);
            return ocs.ToString();
        }

        private string Capabilities()
        {
            var data = new XElement("data",
                new XElement("version", new XElement("major", _options.Major)),
                new XElement("capabilities",
                    new XElement("core", new XElement("webdav-root", WebDavRoot)),
                    new XElement("theming",
                        new XElement("name", _options.Name),
                        new XElement("color", _options.Color),
                        new XElement("logo", _options.Logo)),
                    new XElement("password_policy",
                        new XElement("minLength", _options.MinLength),
                        new XElement("enforceNonCommonPassword", Flag(_options.EnforceNonCommonPassword)),
                        new XElement("enforceNumericCharacters", Flag(_options.EnforceNumericCharacters)),
                        new XElement("enforceSpecialCharacters", Flag(_options.EnforceSpecialCharacters)),
                        new XElement("enforceUpperLowerCase", Flag(_options.EnforceUpperLowerCase))),
                    new XElement("files_sharing",
                        new XElement("public",
                            new XElement("password", Flag(_options.EnforcePassword)),
                            new XElement("expire_date",
                                new XElement("days", _options.ExpireDays),
                                new XElement("enabled", Flag(_options.ExpireEnabled)),
                                new XElement("enforced", Flag(_options.ExpireEnforced)))))));
            return Ocs("ok", 200, "OK", data);
        }

        private string CreateShare(HttpListenerRequest request)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.ASCII))
            {
                body = reader.ReadToEnd();
            }
            var form = System.Web.HttpUtility.ParseQueryString(body);
            string path = Regex.Replace(form["path"] ?? "", "/+", "/");
            string password = form["password"] ?? "";

            if (form["shareType"] != "3" || !Directory.Exists(OnDisk(path)))
            {
                return Ocs("failure", 404, "Wrong share type or path", new XElement("data"));
            }
            if (_options.EnforcePassword && password == "")
            {
                return Ocs("failure", 403, "Public shares need a password", new XElement("data"));
            }
            DateTime? expiration = null;
            if (!string.IsNullOrEmpty(form["expireDate"]))
            {
                if (!DateTime.TryParseExact(form["expireDate"], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                {
                    return Ocs("failure", 400, "Invalid date", new XElement("data"));
                }
                expiration = date;
            }

            var share = new Share
            {
                Token = Guid.NewGuid().ToString("N").Substring(0, 15),
                Path = path,
                Password = password,
                PublicUpload = form["publicUpload"] == "true",
                Expiration = expiration
            };
            lock (Shares)
            {
                Shares.Add(share);
            }

            return Ocs("ok", 100, "OK", new XElement("data",
                new XElement("share_type", 3),
                new XElement("path", share.Path),
                new XElement("token", share.Token),
                new XElement("url", _options.Prefix.TrimEnd('/') + "/s/" + share.Token),
                new XElement("expiration", expiration?.ToString("yyyy-MM-dd 00:00:00") ?? "")));
        }

        private string OnDisk(string path)
        {
            return Path.Combine(_options.Root, path.Trim('/').Replace('/', Path.DirectorySeparatorChar));
        }

        private void WebDav(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            string onDisk = OnDisk(path);
            bool exists = Directory.Exists(onDisk) || File.Exists(onDisk);
            bool parentExists = Directory.Exists(Path.GetDirectoryName(onDisk.TrimEnd(Path.DirectorySeparatorChar)));

            switch (request.HttpMethod)
            {
                case "PROPFIND":
                    // This stub reads no request body and no Depth header, and answers with one
                    // entry for the path itself that carries only resourcetype. A WebDAV server as
                    // in RFC 4918 also lists the members of a collection at Depth 1 and returns
                    // the properties that were asked for.
                    if (!exists)
                    {
                        Answer(response, 404, null);
                        return;
                    }
                    XNamespace dav = "DAV:";
                    var resourceType = new XElement(dav + "resourcetype");
                    if (Directory.Exists(onDisk))
                    {
                        resourceType.Add(new XElement(dav + "collection"));
                    }
                    var multistatus = new XElement(dav + "multistatus", new XAttribute(XNamespace.Xmlns + "d", dav),
                        new XElement(dav + "response",
                            new XElement(dav + "href", "/" + WebDavRoot + path),
                            new XElement(dav + "propstat",
                                new XElement(dav + "prop", resourceType),
                                new XElement(dav + "status", "HTTP/1.1 200 OK"))));
                    Answer(response, 207, multistatus.ToString());
                    return;
                case "MKCOL":
                    if (exists)
                    {
                        Answer(response, 405, null);
                    }
                    else if (!parentExists)
                    {
                        Answer(response, 409, null);
                    }
                    else
                    {
                        Directory.CreateDirectory(onDisk);
                        Answer(response, 201, null);
                    }
                    return;
                case "PUT":
                    if (!parentExists)
                    {
                        Answer(response, 409, null);
                        return;
                    }
                    bool overwrite = File.Exists(onDisk);
                    using (var file = File.Create(onDisk))
                    {
                        request.InputStream.CopyTo(file);
                    }
                    Answer(response, overwrite ? 204 : 201, null);
                    return;
                // Every other method, including GET, DELETE, MOVE and COPY, gets 405 in this stub,
                // while WebDAV defines and servers carry them out.
                default:
                    Answer(response, 405, null);
                    return;
            }
        }
    }
}
