namespace Jaltanex.SelviNix.AppUpdater
{
    /// <summary>
    /// A file of an update to download.
    /// </summary>
    public class DownloadFileInfo
    {
        /// <summary>
        /// The URL is the only data kept; it may be null.
        /// </summary>
        public string DownloadUrl { get; set; }
    }
}
