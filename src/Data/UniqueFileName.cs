using System;

namespace Zenvelia.Data
{
    public static class UniqueFileName
    {
        /// <summary>
        /// A new name on every call, of letters, digits and '-' only, as it becomes a folder on
        /// the server and a part of a URL.
        /// </summary>
        public static string Create()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
