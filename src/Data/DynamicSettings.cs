/*
 * Keeps the program's settings in the user registry and exposes them as one dynamic object.
 * GetSettings compares the registry with the template from GetKeys. It writes every default when
 * the registry is empty and rebuilds all entries when the counts differ, then calls ReadSettings.
 * ReadSettings decrypts the stored password, appends fixed branding values and the two e-mail HTML
 * templates, and passes the result to AddProperties, which builds the ExpandoObject stored in
 * Settings. SaveProperties writes Settings back, encrypting the password, and reloads through
 * GetSettings, so GetSettings must run before Settings is read or saved.
 */
using Zenvelia.Data.Logging;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace Zenvelia.Data
{
    public static class DynamicSettings
    {
        /// <summary>
        /// Holds the ExpandoObject built by AddProperties and stays null until GetSettings has run.
        /// Each reload replaces it with a new object rather than updating its members, so a
        /// reference taken earlier keeps the old values.
        /// </summary>
        public static dynamic Settings = null;

        private static string[] ExcludedSettings = { "BackgroundColor", "TextColor", "ButtonColor", "", "ButtonTextColor", "Name", "Logo", "ShareFolderHtml", "UploadFilesHtml" };

        //After adding a new setting add the key, type and default value below.
        private static Dictionary<string, string[]> GetKeys()
        {
            // Each entry maps a setting name to its type tag and default text. The tag must be
            // "boolean", "string" or "integer", the only cases GetSettings converts, and the
            // default must parse as that type, for example "7" with Convert.ToInt32. A fresh
            // dictionary is built on every call, so GetSettings can overwrite defaults in place
            // without affecting later calls. Its 23 entries are the count GetSettings compares
            // with the registry.
            return new Dictionary<string, string[]>
            {
                {"Url", new string[]{"string", "https://cloud.zenvelia.com" } },
                {"Username", new string[]{"string", "default" } },
                {"Password", new string[]{"string", "default" } },
                {"WebDav", new string[]{"string", "webdav"} },
                {"SetLanguage", new string[]{ "string", "en-GB" } },
                {"DefaultEnforcePassword", new string[]{"boolean", "True" } },
                {"EnforceCommonPassword", new string[]{"boolean", "True" }},
                {"EnforceUpperLowerCasePassword", new string[]{"boolean", "True" }},
                {"EnforceNumeric", new string[]{"boolean", "True" }},
                {"EnforceSpecialCharacters", new string[]{"boolean", "True" }},
                {"DefaultPasswordLength", new string[]{"integer", "6"} },
                {"DefaultAlwaysPublic",new string[]{ "boolean", "False" }},
                {"AutoInsertPublic", new string[]{"boolean", "True"}},
                {"DefaultDaysPublic", new string[]{"integer", "7"}},
                {"DefaultAlways",new string[]{ "boolean", "False" }},
                {"AutoInsert", new string[]{"boolean", "True"}},
                {"DefaultDays", new string[]{"integer", "7"}},
                {"SetupState", new string[]{"integer", "1"}},
                { "OverridePP",new string[]{"boolean", "False" }},
                { "DebugMode", new string[]{"boolean", "False" }},
                {"AttachmentEnable",  new string[]{"boolean", "False" }},
                {"AttachmentEnforce",  new string[]{"boolean", "False" }},
                {"AttachmentSize",  new string[]{"integer", "10" }}
            };
        }

        //The string containing the HTML for files made available for download
        private static string GetFileUpload()
        {
            // The CSS braces are doubled and the link, password and expiration date appear as {0},
            // {1} and {2}, so the text is a composite format string. Formatting it turns {{ into {
            // and fills in those three values, while using it unformatted would leave doubled
            // braces in the style block.
            return "<html><head><meta http-equiv=Content-Type content=\"text/html; charset=us-ascii\"><meta name=Generator content=\"Microsoft Word 15 (filtered)\"><style>" +
                " <!-- " +
                "/* Font Definitions */ " +
                "@font-face {{font-family:\"Cambria Math\"; panose-1:2 4 5 3 5 4 6 3 2 4;}} " +
                "@font-face {{font-family:Calibri; panose-1:2 15 5 2 2 2 4 3 2 4;}} " +
                "/* Style Definitions */ " +
                "p.MsoNormal, li.MsoNormal, div.MsoNormal {{margin:0cm; margin-bottom:.0001pt; font-size:12.0pt; font-family:\"Times New Roman\",serif;}} " +
                "a:link, span.MsoHyperlink {{color:#0563C1; text-decoration:underline;}} " +
                "a:visited, span.MsoHyperlinkFollowed {{color:#954F72; text-decoration:underline;}} " +
                "span.main-text {{mso-style-name:main-text;}} " +
                "span.download-text {{mso-style-name:download-text;}} " +
                ".MsoChpDefault {{font-size:10.0pt;}} @page WordSection1 {{size:595.3pt 841.9pt; margin:70.85pt 70.85pt 70.85pt 70.85pt;}} div.WordSection1 {{page:WordSection1;}} --> " +
                "</style> " +
                "</head> " +
                "<body lang=NL link=\"#0563C1\" vlink=\"#954F72\"> " +
                "<div class=WordSection1> <p class=MsoNormal><span lang=EN-GB> </span></p> " +
                "<table class=MsoTableGrid border=0 cellspacing=0 cellpadding=0 style='border-collapse:collapse;border:none'> " +
                "<tr> " +
                "<td width=132 rowspan=2 valign=top style='width:98.85pt;background:#0082c9; padding:0cm 5.4pt 0cm 5.4pt'> " +
                "<p class=MsoNormal><span style='position:absolute;z-index:251658240; margin-left:0px;margin-top:10px;width:130px;height:130px'> " +
                "<a href=\"https://zenvelia.com/\"><img width=130 height=130 src=\"https://raw.githubusercontent.com/zenvelia/promo/master/zenvelia-logo.png\"></a> " +
                "</span></p> " +
                "</td> " +
                "<td width=472 valign=top style='width:354.25pt;background:#0082c9;padding: 0cm 5.4pt 0cm 5.4pt'> " +
                "<p class=MsoNormal><span class=main-text><span lang=EN-GB style='font-family: \"Calibri\",sans-serif;color:white'> </span></span></p> " +
                "<p class=MsoNormal><span class=main-text><span lang=EN-GB style='font-family: \"Calibri\",sans-serif;color:white'><br>" +
                "The files attached to this e-mail are too large, therefore it has been made available on our private and secure file transfer environment for downloading. The details to download the file(s) can be found below:<br><br></span></span></p> " +
                "</td> " +
                "</tr> " +
                "<tr> " +
                "<td width=472 valign=top style='width:354.25pt;background:#0082c9;padding: 0cm 5.4pt 0cm 5.4pt'> " +
                "<p class=MsoNormal><span class=download-text><b><span lang=EN-GB style='font-family:\"Calibri\",sans-serif;color:white'> </span></b></span></p> " +
                "<p class=MsoNormal><span class=download-text><b><span lang=EN-GB style='font-family:\"Calibri\",sans-serif;color:white'><a href=\"{0}\" STYLE=\"text-decoration: none; color: white\">{0}</a></span></b></span>" +
                "<span class=download-text><span lang=EN-GB style='font-family:\"Calibri\",sans-serif; color:white'> </span></span>" +
                "<span lang=EN-GB style='font-family:\"Calibri\",sans-serif; color:white'><br> " +
                "<span class=download-text>Password:<b> {1} </b></span><br> " +
                "<span class=download-text>Expiration Date:<b> {2}</b></span></span></p> " +
                "<p class=MsoNormal><span class=main-text><span lang=EN-GB style='font-family: \"Calibri\",sans-serif;color:white'> </span></span></p> " +
                "<p class=MsoNormal><span class=main-text><span lang=EN-GB style='font-family: \"Calibri\",sans-serif;color:white'> </span></span></p>" +
                "<br> " +
                "</td> " +
                "</tr> " +
                "</table> " +
                "<p class=MsoNormal><span lang=EN-GB></span></p></div></body></html>";
        }

        #region HTML

        //The string containing the HTML for enable public shares
        private static string GetPublicShare()
        {
            // Same layout and placeholders as GetFileUpload: {0} is the link, shown twice, {1} the
            // password and {2} the expiration date. Only the paragraph of body text differs.
            return "<html><head><meta http-equiv=Content-Type content=\"text / html; charset = us - ascii\"><meta name=Generator content=\"Microsoft Word 15 (filtered)\"><style>" +
                " <!-- " +
                "/* Font Definitions */ " +
                "@font-face {{font-family:\"Cambria Math\"; panose-1:2 4 5 3 5 4 6 3 2 4;}} " +
                "@font-face {{font-family:Calibri; panose-1:2 15 5 2 2 2 4 3 2 4;}} " +
                "/* Style Definitions */ " +
                "p.MsoNormal, li.MsoNormal, div.MsoNormal {{margin:0cm; margin-bottom:.0001pt; font-size:12.0pt; font-family:\"Times New Roman\",serif;}} " +
                "a:link, span.MsoHyperlink {{color:#0563C1; text-decoration:underline;}} " +
                "a:visited, span.MsoHyperlinkFollowed {{color:#954F72; text-decoration:underline;}} " +
                "span.main-text {{mso-style-name:main-text;}} " +
                "span.download-text {{mso-style-name:download-text;}} " +
                ".MsoChpDefault {{font-size:10.0pt;}} @page WordSection1 {{size:595.3pt 841.9pt; margin:70.85pt 70.85pt 70.85pt 70.85pt;}} div.WordSection1 {{page:WordSection1;}} --> " +
                "</style> " +
                "</head> " +
                "<body lang=NL link=\"#0563C1\" vlink=\"#954F72\"> " +
                "<div class=WordSection1> <p class=MsoNormal><span lang=EN-GB> </span></p> " +
                "<table class=MsoTableGrid border=0 cellspacing=0 cellpadding=0 style='border-collapse:collapse;border:none'> " +
                "<tr> " +
                "<td width=132 rowspan=2 valign=top style='width:98.85pt;background:#0082c9; padding:0cm 5.4pt 0cm 5.4pt'> " +
                "<p class=MsoNormal><span style='position:absolute;z-index:251658240; margin-left:0px;margin-top:10px;width:130px;height:130px'> " +
                "<a href=\"https://zenvelia.com/\"><img width=130 height=130 src=\"https://raw.githubusercontent.com/zenvelia/promo/master/zenvelia-logo.png\"></a> " +
                "</span></p> " +
                "</td> " +
                "<td width=472 valign=top style='width:354.25pt;background:#0082c9;padding: 0cm 5.4pt 0cm 5.4pt'> " +
                "<p class=MsoNormal><span class=main-text><span lang=EN-GB style='font-family: \"Calibri\",sans-serif;color:white'> </span></span></p> " +
                "<p class=MsoNormal><span class=main-text><span lang=EN-GB style='font-family: \"Calibri\",sans-serif;color:white'><br>" +
                "To make it easy for you to upload large files to me in a secure way, I have given you access to our secure file exchange server. You can simply drag and drop your files there and I will receive them. The details on how and where to upload your file(s) can be found below:<br><br></span></span></p> " +
                "</td> " +
                "</tr> " +
                "<tr> " +
                "<td width=472 valign=top style='width:354.25pt;background:#0082c9;padding: 0cm 5.4pt 0cm 5.4pt'> " +
                "<p class=MsoNormal><span class=download-text><b><span lang=EN-GB style='font-family:\"Calibri\",sans-serif;color:white'> </span></b></span></p> " +
                "<p class=MsoNormal><span class=download-text><b><span lang=EN-GB style='font-family:\"Calibri\",sans-serif;color:white'><a href=\"{0}\" STYLE=\"text-decoration: none; color: white\">{0}</a></span></b></span>" +
                "<span class=download-text><span lang=EN-GB style='font-family:\"Calibri\",sans-serif; color:white'> </span></span>" +
                "<span lang=EN-GB style='font-family:\"Calibri\",sans-serif; color:white'><br> " +
                "<span class=download-text>Password:<b> {1} </b></span><br> " +
                "<span class=download-text>Expiration Date:<b> {2}</b></span></span></p> " +
                "<p class=MsoNormal><span class=main-text><span lang=EN-GB style='font-family: \"Calibri\",sans-serif;color:white'> </span></span></p> " +
                "<p class=MsoNormal><span class=main-text><span lang=EN-GB style='font-family: \"Calibri\",sans-serif;color:white'> </span></span></p>" +
                "<br> " +
                "</td> " +
                "</tr> " +
                "</table> " +
                "<p class=MsoNormal><span lang=EN-GB></span></p></div></body></html>";
        }

        /// <summary>
        /// Gets settings from the registry and makes them available within the class
        /// </summary>
        public static void GetSettings()
        {
            // The template is rebuilt here and passed on to ReadSettings, so the names and order
            // of members in Settings follow GetKeys, not what the registry holds.
            var templateSettings = GetKeys();
            var userRegistry = new UserRegistry();
            // An empty registry takes this branch and gets every template default written in its
            // typed form, for example DefaultDays as the integer 7 and DebugMode as false.
            if (userRegistry.ItemCount() == 0)
            {
                Logger.TraceLine("(Re-)Building settings in registry...");
                //this part checks if the registry is empty (First startup)
                foreach (var item in templateSettings)
                {
                    // Starting from a plain object means an unknown type tag would write that
                    // object. Every tag in GetKeys matches a case, so with the current template
                    // each value is converted.
                    dynamic value = new object();
                    switch (item.Value[0])
                    {
                        case "boolean":
                            value = Convert.ToBoolean(item.Value[1]);
                            break;
                        case "string":
                            value = item.Value[1];
                            break;
                        case "integer":
                            value = Convert.ToInt32(item.Value[1]);
                            break;
                    }
                    userRegistry.Write(item.Key, value);
                }
            }
            else if (userRegistry.ItemCount() != templateSettings.Count())
            {
                // Only the number of entries is compared, so a registry holding the same count of
                // different names takes neither branch and is read as it stands.
                Logger.TraceLine("Missing setting in registry...");
                //this part will add missing items to the registry. Mostly caused when new items are added after a version update.
                ReadSettings(templateSettings);
                string url = Settings.Url;
                string username = Settings.Username;
                string password = Settings.Password;
                // Every stored value, the encrypted password included, becomes the default it is
                // rebuilt with; only settings the registry lacks or holds empty get the template's
                // default.
                foreach (var item in templateSettings.Where(x => !string.IsNullOrEmpty(Convert.ToString(userRegistry.Read(x.Key)))))
                {
                    // Stored values are turned back into text so the rebuild below can convert
                    // them again. A stored value that no longer parses as its template type, such
                    // as "abc" for an integer, makes Convert throw there, after DeleteSubKey has
                    // already been called.
                    item.Value[1] = Convert.ToString(userRegistry.Read(item.Key));
                }
                // The rewrite below writes only names from GetKeys, so a stored name that GetKeys
                // lacks is not written again here.
                userRegistry.DeleteSubKey();

                // Only a non-empty value replaces the template default, so an empty Url falls back
                // to the template's address.
                if (!string.IsNullOrEmpty(url))
                {
                    templateSettings.First(x => x.Key == "Url").Value[1] = url;
                }
                if (!string.IsNullOrEmpty(username))
                {
                    templateSettings.First(x => x.Key == "Username").Value[1] = username;
                }

                // Same typed conversion as the first branch. For example, a stored "True" under
                // AutoInsert is written back as the boolean true, and "10" under AttachmentSize as
                // the integer 10.
                foreach (var item in templateSettings)
                {
                    dynamic value = new object();
                    switch (item.Value[0])
                    {
                        case "boolean":
                            value = Convert.ToBoolean(item.Value[1]);
                            break;
                        case "string":
                            value = item.Value[1];
                            break;
                        case "integer":
                            value = Convert.ToInt32(item.Value[1]);
                            break;
                    }
                    userRegistry.Write(item.Key, value);
                }
            }
            // Every path ends here, so Settings is rebuilt after each call, including the branches
            // that just rewrote the registry.
            ReadSettings(templateSettings);
        }

        /// <summary>
        /// Adds all properties found in the registry to the aforementioned result
        /// </summary>
        /// <param name="templateSettings">the keys, types and default values of the settings</param>
        private static void ReadSettings(Dictionary<string, string[]> templateSettings)
        {
            var userRegistry = new UserRegistry();
            Logger.TraceLine("Reading settings...");
            Dictionary<string, dynamic> resultSettings = new Dictionary<string, dynamic>();
            foreach (var item in templateSettings)
            {
                // A Password other than the literal "default" is treated as ciphertext keyed by
                // the stored Username, the same pairing SaveProperties uses when it encrypts.
                // Changing Username without saving the password again makes decryption use a
                // different key.
                if (item.Key == "Password" && Convert.ToString(userRegistry.Read(item.Key)) != "default")
                {
                    try
                    {
                        var password = AES.Decrypt(Convert.ToString(userRegistry.Read(item.Key)), Convert.ToString(userRegistry.Read("Username")));
                        resultSettings.Add(item.Key, password);
                    }
                    catch (Exception)
                    {
                        // Any decryption failure yields an empty password instead of stopping the
                        // load. SaveProperties would then encrypt and store that empty string,
                        // since it differs from "default".
                        resultSettings.Add(item.Key, "");
                    }
                }
                else
                {
                    // Other values keep whatever type the registry returns; AddProperties later
                    // turns "True" and "False" text into booleans.
                    resultSettings.Add(item.Key, userRegistry.Read(item.Key));
                }
            }
            // These fixed values are added after the template keys and are never read from the
            // registry. Dictionary.Add throws on a duplicate, so a template key sharing one of
            // these names would stop the load.
            resultSettings.Add("BackgroundColor", "#0082c9");
            resultSettings.Add("TextColor", "#ffffff");
            resultSettings.Add("ButtonColor", "#00a2e9");
            resultSettings.Add("ButtonTextColor", "#ffffff");
            resultSettings.Add("Name", "Zenvelia");
            resultSettings.Add("Logo", "https://github.com/zenvelia/promo/raw/master/zenvelia-logo-transparent.png");
            resultSettings.Add("ShareFolderHtml", GetPublicShare());
            resultSettings.Add("UploadFilesHtml", GetFileUpload());
            // Settings is replaced only at the end of AddProperties, so a failure before this
            // point leaves the previous object in place.
            AddProperties(resultSettings);
        }

        /// <summary>
        /// Saves required changes to the registry
        /// </summary>
        public static void SaveProperties()
        {
            var userRegistry = new UserRegistry();

            //Below you should find all properties in the registry that are not supposed to end up in the registry.
            var settingsArray = new string[] { "BackgroundColor", "TextColor", "ButtonColor", "ButtonTextColor", "Name", "Logo", "ShareFolderHtml", "UploadFilesHtml" };

            //You need to add the one-time settings in the array above to make sure they are not added to the registry

            foreach (var item in Settings)
            {
                // The names skipped here must match the eight fixed values ReadSettings adds.
                // Otherwise branding text and HTML would be written to the registry and change its
                // entry count, which makes the next GetSettings rebuild every entry.
                if (!settingsArray.Any(x => x == item.Key))
                {
                    string key = item.Key;
                    // Convert.ToString is used only for the log line. The value written below is
                    // the original object, so booleans and integers keep their types.
                    string value = Convert.ToString(item.Value);
                    if (key != "Password")
                    {
                        Logger.TraceLine(key + ": " + value);
                    }
                    else
                    {
                        // The password is logged by name only, never its value.
                        Logger.TraceLine(key + ":");
                    }
                    // Added <default> check to not fall victim to really weird passwords hashed on another PC by another account where  the username is <default>.
                    if (key == "Password" && Settings.Password != "default")
                    {
                        // The key is the current Settings.Username, not the stored one. That
                        // matches what ReadSettings uses once the Username entry from this same
                        // loop has been written.
                        string username = Settings.Username;
                        string password = AES.Encrypt(Settings.Password, username);
                        userRegistry.Write(item.Key, password);
                    }
                    else
                    {
                        // A Password of "default" is written as plain text, which ReadSettings
                        // recognises and does not try to decrypt.
                        userRegistry.Write(item.Key, item.Value);
                    }
                }
            }
            // Reloading rebuilds Settings from the registry, so saved values pass through the same
            // conversion and decryption as at startup. Settings must not be null when this method
            // starts, or the foreach over it fails, so GetSettings has to run first.
            GetSettings();
        }

        /// <summary>
        /// This method converts the data to a different object (because the return object is non functional)
        /// </summary>
        /// <param name="data">Object containing all registry data</param>
        private static void AddProperties(Dictionary<string, dynamic> data)
        {
            // Values are copied into an ExpandoObject so settings can be read as members, such as
            // Settings.DebugMode.
            IDictionary<string, object> expandoObject = new ExpandoObject();
            foreach (var item in data)
            {
                try
                {
                    dynamic temp = item.Value;
                    //converts bool to usable objects when interacting with the dynamic settings
                    if (temp.ToString() == "True" || temp.ToString() == "False")
                    {
                        temp = Convert.ToBoolean(temp.ToString());
                    }
                    expandoObject.Add(item.Key, temp);
                }
                catch (Exception ex)
                {
                    // A null value makes the ToString call above throw. That setting is then only
                    // traced here and left out of Settings, so reading it later as a member fails.
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                }
            }
            //Returns new object as static property(this is to make it available more easily when interacting with the addin)
            Settings = expandoObject;
        }
        #endregion
    }
}
