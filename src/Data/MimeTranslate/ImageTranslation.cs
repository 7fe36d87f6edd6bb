/*
 * Maps a MIME type to a short name taken from the text in
 * ZenveliaMimeTranslations.AllTranslations, which is parsed into a dictionary on the first lookup.
 * Each non-empty line has its # comment and leading whitespace stripped and is split on
 * whitespace; the first token is the key and the remaining tokens form its list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Zenvelia.Data.MimeTranslate
{
    public static class ImageTranslation
    {
        private static readonly Dictionary<string, List<string>> NextMimes = new Dictionary<string, List<string>>();

        /// <summary>
        /// Returns the first token after the key, so a line "image/png png" gives "png"; any type
        /// without a line gives "file".
        /// </summary>
        public static string Get(string mime)
        {
            if (NextMimes.Count == 0)
            {
                Init();
            }
            if (!NextMimes.Any(x => x.Key == mime))
            {
                return "file";
            }
            return NextMimes.First(x => x.Key == mime).Value.First();
        }

        private static void Init()
        {
            using (StringReader reader = new StringReader(ZenveliaMimeTranslations.AllTranslations))
            {
                string line;

                while ((line = reader.ReadLine()) != null)
                {
                    string cleaned = Regex.Replace(line, @"\s*#.*|^\s*|\s*$/g", "");
                    Regex regex = new Regex(@"\s+");
                    if (!string.IsNullOrEmpty(cleaned))
                    {
                        string[] array = regex.Split(cleaned);
                        NextMimes.Add(array.First(), array.Skip(1).ToList());
                    }
                }
            }
        }
    }
}
