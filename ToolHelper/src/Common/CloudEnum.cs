namespace ToolHelper.Common
{
    /// <summary>
    /// 网盘类型
    /// </summary>
    public enum CloudEnum
    {
        /// <summary>
        /// Values are stored as integers in TransferHistory.cloud_type; append new members only,
        /// since reordering changes what saved rows read back as.
        /// </summary>
        UnKnown,
        Box,
        Dropbox,
        GoogleDrive,
        OneDrive,
        pCloud,
        iCloud,
        Apple,
        Photos,
        Flickr,
        Amazon,
        Amazon_Cloud,
        AmazonS3,
        AzureStorage,
        BaiduYun,
        HiDrive,
        Yandex,
        SugarSync,
        CloudStore,
        Kodbox,
        AISuite3,
        Other
    }
}
