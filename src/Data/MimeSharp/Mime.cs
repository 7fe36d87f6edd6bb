namespace Zenvelia.Data.MimeSharp
{
    public static class Mime
    {
        /// <summary>
        /// The MIME type of a file name, by its extension.
        /// </summary>
        public static string Lookup(string path)
        {
            return System.Web.MimeMapping.GetMimeMapping(path);
        }
    }
}
