namespace AnyTrans_for_Cloud.iCloud
{
    /// <summary>
    /// iCloud文件操作类型
    /// </summary>
    public enum iCloudOperatType
    {
        /// <summary>
        /// 创建文件(夹)
        /// </summary>
        CreateFolder,
        /// <summary>
        /// 删除文件(夹)
        /// </summary>
        Delete,
        /// <summary>
        /// 下载文件(夹)
        /// </summary>
        Download,
        /// <summary>
        /// 文件(夹)上传准备
        /// </summary>
        UploadPrepare,
        /// <summary>
        /// 文件(夹)开始上传
        /// </summary>
        UploadStart,
        /// <summary>
        /// 文件(夹)上传完成
        /// </summary>
        UploadUpdate,
        /// <summary>
        /// 文件(夹)移动
        /// </summary>
        Move,
        /// <summary>
        /// 文件(夹)复制
        /// </summary>
        Copy,
        /// <summary>
        /// 文件(夹)重命名
        /// </summary>
        Rename
    }
}
