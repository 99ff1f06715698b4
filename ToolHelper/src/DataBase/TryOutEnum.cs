namespace ToolHelper.DataBase
{
    /// <summary>
    /// 试用记录类型：上传或下载
    /// </summary>
    public enum TryOutEnum
    {
        /// <summary>
        /// Declaration order sets the values: Upload is 0, Download is 1.
        /// </summary>
        Upload,
        Download
    }
}
