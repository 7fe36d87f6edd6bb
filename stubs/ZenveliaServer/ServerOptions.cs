// Stand-in for the Zenvelia server: the options it serves, set on its command line as Name=value.
namespace ZenveliaServer
{
    public class ServerOptions
    {
        /// <summary>
        /// The address it listens on, on loopback, e.g. http://127.0.0.1:8080/
        /// </summary>
        public string Prefix;
        public string User;
        public string Password;
        /// <summary>
        /// The folder on disk that WebDAV serves.
        /// </summary>
        public string Root;

        public int Major = 12;
        public string Name = "Zenvelia";
        public string Color = "#0082c9";
        public string Logo = "";

        public int MinLength = 8;
        public bool EnforceNonCommonPassword = true;
        public bool EnforceNumericCharacters = true;
        public bool EnforceSpecialCharacters = false;
        public bool EnforceUpperLowerCase = true;

        /// <summary>
        /// Whether public shares must have a password.
        /// </summary>
        public bool EnforcePassword = false;
        public int ExpireDays = 7;
        public bool ExpireEnabled = false;
        public bool ExpireEnforced = false;
    }
}
