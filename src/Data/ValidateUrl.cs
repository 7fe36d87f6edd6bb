namespace Zenvelia.Data
{
    public static class ValidateUrl
    {
        /// <summary>
        /// Gives the server's base address without a trailing '/', since the rest of the code
        /// appends "/ocs/..." and "/{webdav}" to it.
        /// </summary>
        public static string Format(string url)
        {
            return url.TrimEnd('/');
        }
    }
}
