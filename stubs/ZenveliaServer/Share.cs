// Stand-in for the Zenvelia server: a public link share it keeps.
using System;

namespace ZenveliaServer
{
    public class Share
    {
        public string Token;
        public string Path;
        public string Password;
        public bool PublicUpload;
        public DateTime? Expiration;
    }
}
