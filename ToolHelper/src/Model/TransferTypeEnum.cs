namespace ToolHelper.Model
{
    /// <summary>
    /// 传输类型
    /// </summary>
    public enum TransferTypeEnum
    {
        None,
        UploaderType,
        DowloaderType,
        /// <summary>
        /// Each alias shares its value with the original: UploadType equals UploaderType (1), and
        /// Download equals DowloaderType (2).
        /// </summary>
        UploadType = UploaderType,
        Download = DowloaderType
    }
}
