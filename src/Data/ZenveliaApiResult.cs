/*
 * Talks to a Zenvelia server through ZenveliaApi and WebDav, using the URL and credentials the
 * constructors store. CreateShare makes a dated folder and a named subfolder over WebDav, asks the
 * API for a share on that path and reads the link out of the XML reply. GetConfiguration fetches
 * the server capabilities XML, copies selected values into a string dictionary and passes it to
 * MatchConfiguration, which writes them into DynamicSettings and saves them. Failures are logged
 * through Logger and end as an empty link or, for configuration, as a false result with the setup
 * state set to SaveOnly.
 */
using Zenvelia.Data.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace Zenvelia.Data
{
    #region Information about Zenvelia (from the Zenvelia API)

    /// <summary>
    /// Returns the configuration of the Zenvelia server, which was retrieved using the provided URL, username, and password.
    /// </summary>
    public class ZenveliaApiResult
    {
        /// <summary>
        /// Server base URL, passed to each WebDav and ZenveliaApi instance and copied into
        /// DynamicSettings.Settings.Url when configuration succeeds.
        /// </summary>
        private string _zenveliaUrl;
        /// <summary>
        /// WebDav path, set only by the four-argument constructor and used only when CreateShare
        /// builds its WebDav client.
        /// </summary>
        private string _webdav;
        /// <summary>
        /// Credentials sent with the API and WebDav calls and stored into DynamicSettings by
        /// MatchConfiguration.
        /// </summary>
        private string _username;
        private string _password;


        /// <summary>
        /// Returns the configuration of the Zenvelia server, which was retrieved using the provided URL, username, and password.
        /// Retrieves information of the Zenvelia server.
        /// </summary>
        /// <param name="zenveliaUrl"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        public ZenveliaApiResult(string zenveliaUrl, string username, string password)
        {
            _zenveliaUrl = zenveliaUrl;
            _username = username;
            _password = password;
        }
        /// <summary>
        /// Returns the configuration of the Zenvelia server, which was retrieved using the provided URL, Webdav, username, and password.
        /// Retrieves information of the Zenvelia server.
        /// </summary>
        /// <param name="zenveliaUrl"></param>
        /// <param name="webdav"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        public ZenveliaApiResult(string zenveliaUrl, string webdav, string username, string password)
        {
            _zenveliaUrl = zenveliaUrl;
            _webdav = webdav;
            _username = username;
            _password = password;
        }

        /// <summary>
        /// Call the function to create a Public Share with the name
        /// </summary>
        /// <param name="name"></param>
        /// <returns>URL</returns>
        public async Task<string> CreateShare(string name, string sharepassword, NextType ntype)
        {
            // Delegates to the overload with default(DateTime), so the expiration string it
            // formats is the minimum DateTime value in yyyyMMdd form, and waits on its Result.
            return CreateShare(name, sharepassword, new DateTime(), ntype).Result ;
        }
        /// <summary>
        /// Call the function to create a Public Share with the name and expirationsdate
        /// </summary>
        /// <param name="name"></param>
        /// <param name="sharepassword"></param>
        /// <param name="expdate"></param>
        /// <param name="ntype"></param>
        /// <returns>URL</returns>
        public async Task<string> CreateShare(string name, string sharepassword, DateTime expdate, NextType ntype)
        {
            string folder = "";
            // Shares are grouped per day: today's local date as yyyyMMdd becomes a subfolder, so a
            // name "Report" shared as ShareFiles ends at /Outlook/Upload-Files/<yyyyMMdd>/Report.
            string dateFolder = DateTime.Now.ToString("yyyyMMdd");
            string expirationDate = expdate.ToString("yyyyMMdd");


            // Only ShareFiles goes to the upload folder; every other NextType value falls to the
            // public-share folder.
            if (ntype == NextType.ShareFiles)
            {
                folder = "/Outlook/Upload-Files/";
            }
            else
            {
                folder = "/Outlook/Public-Share/";
            }

            WebDav _dav = new WebDav(_zenveliaUrl, _webdav, _username, _password);
            //Directory "Outlook/Public-Share/2019..." will be created
            
            _dav.ExecuteCreateDir(folder, dateFolder);
            // Extends the base path with the date segment so the second ExecuteCreateDir call and
            // the API path both point inside the dated folder.
            folder = string.Format("{0}{1}/", folder, dateFolder);

            //Directory "Outlook/Public-Share/2019..../name" will be created
            _dav.ExecuteCreateDir(folder, name);

            // The API gets the full folder path with the name appended and no trailing slash, plus
            // the share password and the formatted expiration date.
            ZenveliaApi zenveliaApi = new ZenveliaApi(_zenveliaUrl, _username, _password, sharepassword, string.Format("{0}{1}", folder, name), expirationDate);
            // Uploaded files get a plain public link; the public folder gets an upload share.
            string response = zenveliaApi.ExecuteApi((ntype == NextType.ShareFiles) ? ApiRequest.Type.FileSharing : ApiRequest.Type.PublicUpload);

            try
            {
                // The reply is read as OCS XML; the link is the url child of the first /ocs/data
                // element.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(string.Format("{0}", response));
                XmlNodeList nodeList = doc.SelectNodes("/ocs/data");
                foreach (XmlNode node in nodeList)
                {
                    GC.Collect();
                    // Returns on the first match; a missing url child throws a
                    // NullReferenceException, which the catch below turns into an empty string.
                    return node["url"].InnerText;
                }
            }

            catch (Exception ex)
            {
                // Malformed XML or a missing node is only logged; callers receive an empty string
                // rather than an exception.
                Logger.TraceLine(ex.Message);

                return "";
            }

            // Reached when the reply parses but holds no /ocs/data element.
            return "";
        }

        /// <summary>
        /// Call this function to load the complete configuration from the Zenvelia server.
        /// </summary>
        /// <returns>bool</returns>
        public async Task<bool> GetConfiguration()
        {
            string response = "";
           
            // The using block disposes the API client as soon as the capabilities reply is read.
            using (ZenveliaApi zenveliaApi = new ZenveliaApi(_zenveliaUrl, _username, _password))
            {
                response = zenveliaApi.ExecuteApi(ApiRequest.Type.Capabilities);
            }
            
            // An empty or null reply skips parsing and goes straight to the SaveOnly branch below.
            if (!string.IsNullOrEmpty(response))  
            {
                try
                {
                    Dictionary<string, string> jSettings = new Dictionary<string, string>();

                    // Parsed only as a format check: malformed XML throws here and lands in the
                    // catch before any setting is added.
                    var doc = System.Xml.Linq.XDocument.Parse(response);  //check the format

                    XmlDocument version = new XmlDocument();
                    version.LoadXml(string.Format("{0}", response));

                    string Version = "";
                    // If several version nodes exist, the last major value wins; with none,
                    // Version stays empty and the defaults branch is taken.
                    foreach (XmlNode node in version.SelectNodes("/ocs/data/version"))
                    {
                        Version = node["major"].InnerText;
                    }

                    
                    XmlDocument xcore = new XmlDocument();   //CORE
                    xcore.LoadXml(string.Format("{0}", response));
                    foreach (XmlNode node in xcore.SelectNodes("/ocs/data/capabilities/core"))
                    {
                        // Dictionary.Add throws ArgumentException on a repeated key, so a reply
                        // with two core elements ends in the catch and the SaveOnly state.
                        jSettings.Add("webdav-root", node["webdav-root"].InnerText);
                    }

                    XmlDocument xtheme = new XmlDocument();   //THEMING
                    xtheme.LoadXml(string.Format("{0}", response));
                    foreach (XmlNode node in xtheme.SelectNodes("/ocs/data/capabilities/theming"))
                    {
                        jSettings.Add("name", node["name"].InnerText);
                        jSettings.Add("BackgroundColor", node["color"].InnerText);
                        jSettings.Add("logo", node["logo"].InnerText);
                    }

                    // Only a major version of exactly "12" reads the server's password policy; for
                    // example "13" or an empty version uses the fixed values in the else branch.
                    if (Version == "12")
                    {
                        //        PASSSWORD POLICY v12
                        XmlDocument xpwPolicy12 = new XmlDocument();   //PW-POLICY
                        xpwPolicy12.LoadXml(string.Format("{0}", response));

                        foreach (XmlNode node in xpwPolicy12.SelectNodes("/ocs/data/capabilities/password_policy"))
                        {
                            // Values are copied as raw text; MatchConfiguration later maps any
                            // non-empty text to "True".
                            jSettings.Add("DefaultPasswordLength", node["minLength"].InnerText);
                            jSettings.Add("EnforceCommonPassword", node["enforceNonCommonPassword"].InnerText);
                            jSettings.Add("EnforceNumeric", node["enforceNumericCharacters"].InnerText);
                            jSettings.Add("EnforceSpecialCharacters", node["enforceSpecialCharacters"].InnerText);
                            jSettings.Add("EnforceUpperLowerCasePassword", node["enforceUpperLowerCase"].InnerText);
                        }
                    }
                    else
                    {
                        // Fixed policy: EnforceSpecialCharacters is empty, which
                        // MatchConfiguration turns into "False", while the other three flags
                        // become "True".
                        jSettings.Add("DefaultPasswordLength", "8");
                        jSettings.Add("EnforceCommonPassword", "1");
                        jSettings.Add("EnforceNumeric", "1");
                        jSettings.Add("EnforceSpecialCharacters", "");
                        jSettings.Add("EnforceUpperLowerCasePassword", "1");
                    }
    
                    XmlDocument xpublic = new XmlDocument();   //Zenvelia files_sharing - Set Password already from Server
                    xpublic.LoadXml(string.Format("{0}", response));
                    foreach (XmlNode node in xpublic.SelectNodes("/ocs/data/capabilities/files_sharing/public"))
                    {
                        // An empty password flag is stored as "0", which MatchConfiguration maps
                        // to "False".
                        jSettings.Add("password", node["password"].InnerText == "" ? "0" : node["password"].InnerText);

                        // InnerText of expire_date joins its children's text, so this is non-empty
                        // whenever any of its child elements has a value; a missing expire_date
                        // element throws and is caught below.
                        if (node["expire_date"].InnerText != "")
                        {
                            // This query runs against the whole document, not relative to the
                            // current public node.
                            foreach (XmlNode node_expDate in xpublic.SelectNodes("/ocs/data/capabilities/files_sharing/public/expire_date"))
                            {
                                jSettings.Add("expire_date/days", node_expDate["days"].InnerText);
                                jSettings.Add("expire_date/enabled", node_expDate["enabled"].InnerText );
                                jSettings.Add("expire_date/enforced", node_expDate["enforced"].InnerText);
                            }
                        }
                        else
                        {
                            // Used when expire_date has no text: seven days, not enabled, not
                            // enforced.
                            jSettings.Add("expire_date/days", "7");
                            jSettings.Add("expire_date/enabled", "0");
                            jSettings.Add("expire_date/enforced", "0");
                        }

                    }

                    // Runs inside the try, so an exception thrown while mapping the settings also
                    // ends in the SaveOnly path.
                    MatchConfiguration(jSettings);
                    
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.TraceLine(ex.Message);
                    // Any parse or mapping failure leaves setup in SaveOnly and persists that
                    // state before returning false.
                    DynamicSettings.Settings.SetupState = (int)Method.SaveOnly;
                    DynamicSettings.SaveProperties();

                    return false;
                }
            }
            else
            {
                DynamicSettings.Settings.SetupState = (int)Method.SaveOnly;
                DynamicSettings.SaveProperties();
                return false;
            }
        }

        /// <summary>
        /// Call this function to configure all the required settings in the addon.
        /// </summary>
        /// <param name="Settings"></param>
        /// <returns></returns>
        private void MatchConfiguration(Dictionary<string, string> Settings)
        {
            // Nothing is written or saved when no setting was collected.
            if (Settings.Count > 0)
            {
                DynamicSettings.Settings.Url = _zenveliaUrl;
                DynamicSettings.Settings.Username = _username;
                DynamicSettings.Settings.Password = _password;

                // Each lookup here falls back to a fixed value when its key is absent; webdav-root
                // falls back to /remote.php/webdav/.
                DynamicSettings.Settings.WebDav = (Settings.Any(x => x.Key == "webdav-root")) ? Settings.First(x => x.Key == "webdav-root").Value : "/remote.php/webdav/";

                //- Set password for Public Shares enforced
                string checkboxpassword = (Settings.Any(x => x.Key == "password")) ? Settings.First(x => x.Key == "password").Value == "1" ? "True" : "False" : "True";
                // checkboxpassword is "True" when the server flag is "1" or the key is missing,
                // otherwise "False"; the old DefaultEnforcePassword is read here, before it is
                // overwritten below, so the comparison sees the previous value.
                string pwPublicDefault = DynamicSettings.Settings.DefaultEnforcePassword.ToString().ToLower();
                // Case-insensitive comparison: a change such as "True" before and "False" now
                // clears OverridePP, while an unchanged value leaves OverridePP as it was.
                if (checkboxpassword.ToLower() != pwPublicDefault)
                {
                    //- Set password for Public Shares at the moment can't edited - remove a check-mark           
                    DynamicSettings.Settings.OverridePP = false; 
                }

                DynamicSettings.Settings.DefaultEnforcePassword = checkboxpassword; //- Set password for Public Shares enforced

                // The public and regular expiration defaults are read from the same two keys,
                // expire_date/enabled and expire_date/days.
                DynamicSettings.Settings.DefaultAlwaysPublic = (Settings.Any(x => x.Key == "expire_date/enabled")) ? Settings.First(x => x.Key == "expire_date/enabled").Value == "1" ? "True" : "False" : "true";
                DynamicSettings.Settings.DefaultDaysPublic = (Settings.Any(x => x.Key == "expire_date/days")) ? Settings.First(x => x.Key == "expire_date/days").Value : "7" ;

                DynamicSettings.Settings.DefaultAlways = (Settings.Any(x => x.Key == "expire_date/enabled")) ? Settings.First(x => x.Key == "expire_date/enabled").Value == "1" ? "True" : "False" : "True";
                DynamicSettings.Settings.DefaultDays = (Settings.Any(x => x.Key == "expire_date/days")) ? Settings.First(x => x.Key == "expire_date/days").Value  : "7" ;

                DynamicSettings.Settings.DefaultPasswordLength = (Settings.Any(x => x.Key == "DefaultPasswordLength")) ? Settings.First(x => x.Key == "DefaultPasswordLength").Value : "6";
                // Unlike the lookups above, these use First without a fallback and throw when the
                // key is absent; any non-empty text, even "0", becomes "True".
                DynamicSettings.Settings.EnforceCommonPassword = (Settings.First(x => x.Key == "EnforceCommonPassword").Value != "") ? "True" : "False";
                DynamicSettings.Settings.EnforceNumeric = (Settings.First(x => x.Key == "EnforceNumeric").Value != "") ? "True" : "False";
                DynamicSettings.Settings.EnforceSpecialCharacters = (Settings.First(x => x.Key == "EnforceSpecialCharacters").Value != "") ? "True" : "False";
                DynamicSettings.Settings.EnforceUpperLowerCasePassword = (Settings.First(x => x.Key == "EnforceUpperLowerCasePassword").Value != "") ? "True" : "False";

                // Marks setup as ready for uploads and persists all values assigned above in one
                // save.
                DynamicSettings.Settings.SetupState = (int)Method.Upload;
                DynamicSettings.SaveProperties();
            }
        }

        /// <summary>
        /// Sets the text color that matches the background color of the theming.
        /// </summary>
        private void Theming()
        {
            // Computes TextColor from whatever BackgroundColor DynamicSettings currently holds.
            Theming theming = new Theming();
            DynamicSettings.Settings.TextColor = theming.CalculateTextColor(DynamicSettings.Settings.BackgroundColor);
        }

    }
    #endregion
}
