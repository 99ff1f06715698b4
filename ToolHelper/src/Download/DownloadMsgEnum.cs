namespace ToolHelper.Download
{
    /// <summary>
    /// 下载失败原因
    /// </summary>
    public enum DownloadMsgEnum
    {
        /// <summary>
        /// Passed to ErrorEvent. RequestError means the size request failed before any segment
        /// thread started.
        /// </summary>
        RequestError,
        DonwloadError,
        MergeError
    }
}
