using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using Zenvelia.Data.Logging;
using Newtonsoft.Json;

namespace Zenvelia.Data
{
    /// <summary>
    /// Language Class
    /// </summary>
    public static class Language
    {
        public static dynamic Translations;

        public static List<string[]> AvailableLanguages;

        /// <summary>
        /// Matches only the part before the first hyphen, so "de-AT" and "de-DE" both load the "de"
        /// file; falls back to the English file, and throws if none exists.
        /// </summary>
        public static bool GetLanguage(string language)
        {
            Translations = null;
            // Both the relative folder and the lookups use forward slashes; the Contains checks
            // depend on that separator in the returned paths.
            var languages = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + @"/Resources/Translations/", "*.json", SearchOption.AllDirectories);

            language = language.Split('-')[0];
            var index = languages.Any(x => x.Contains("Translations/" + language))
                ? languages.First(x => x.Contains("Translations/" + language))
                : languages.First(x => x.Contains("Translations/en"));

            var obj = JsonConvert.DeserializeObject<LanguageObject>(File.ReadAllText(index));
            // Translations becomes an ExpandoObject so keys can be read as dynamic members.
            AddProperties(obj.Translations);
            return true;
        }

        /// <summary>
        /// Initializes the specified language.
        /// </summary>
        /// <param name="language">The language.</param>
        public static void Init(string language)
        {
            AvailableLanguages = new List<string[]>();
            var languages = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + @"/Resources/Translations/", "*.json", SearchOption.AllDirectories);

            foreach (var lang in languages)
            {
                var obj = JsonConvert.DeserializeObject<LanguageObject>(File.ReadAllText(lang));
                // Each entry is a two-element array: short code and display description.
                AvailableLanguages.Add(new[] { obj.Code.Split('-')[0], obj.Description });
            }

            Logger.TraceLine("Initializing language: " + language);
            GetLanguage(language);
        }

        /// <summary>
        /// Adds the properties.
        /// </summary>
        /// <param name="data">The data.</param>
        private static void AddProperties(Dictionary<string, string> data)
        {
            // Duplicate keys cannot occur because the source is already a dictionary; the
            // ExpandoObject Add would throw on one otherwise.
            IDictionary<string, object> translations = new ExpandoObject();

            // Add our properties

            foreach (var d in data)
            {
                translations.Add(d.Key, d.Value);
            }

            Translations = translations;
        }
    }

    public class LanguageObject
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public Dictionary<string, string> Translations { get; set; }
    }
}
