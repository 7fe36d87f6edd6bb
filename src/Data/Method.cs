namespace Zenvelia.Data
{
    /// <summary>
    /// The values of the SetupState setting.
    /// </summary>
    public enum Method
    {
        /// <summary>
        /// Setup is done and shares are uploaded.
        /// </summary>
        Upload = 0,
        /// <summary>
        /// Setup is still pending; the panels run it before they upload.
        /// </summary>
        SaveOnly = 1
    }
}
