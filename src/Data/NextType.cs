namespace Zenvelia.Data
{
    public enum NextType
    {
        /// <summary>
        /// A public folder the recipient uploads files into.
        /// </summary>
        ShareFolder,
        /// <summary>
        /// Files uploaded by the user, shared with a download link.
        /// </summary>
        ShareFiles
    }
}
