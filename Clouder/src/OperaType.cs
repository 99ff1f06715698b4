namespace Clouder
{
    /// <summary>
    /// Transfer operation; the other names are the same two values
    /// </summary>
    public enum OperaType
    {
        Upload,
        Download,
        /// <summary>
        /// Aliases share the values, so a switch can case only one name.
        /// </summary>
        upload = Upload,
        upload_syncFile = Upload,
        download = Download,
        DownLoad = Download,
        getThumbnail = Download
    }
}
