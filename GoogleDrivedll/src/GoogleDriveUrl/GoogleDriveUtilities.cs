namespace GoogleDrivedll.GoogleDriveUrl
{
    /// <summary>
    /// google drive v3 请求地址
    /// </summary>
    public sealed class GoogleDriveUtilities
    {
        /// <summary>
        /// Every URL below is built from this host and this version path.
        /// </summary>
        private string HOST = "www.googleapis.com";
        private string PATH = "/drive/v3";

        /// <summary>
        /// 文件夹的 mimeType
        /// </summary>
        public const string FolderMimeType = "application/vnd.google-apps.folder";

        /// <summary>
        /// 文件返回的字段
        /// </summary>
        public const string FileFields = "id,name,mimeType,parents,size,createdTime,modifiedTime,fileExtension,thumbnailLink,hasThumbnail";

        /// <summary>
        /// 获取断点续传上传地址
        /// </summary>
        /// <returns></returns>
        public string UploadUrl()
        {
            // Uploads go under /upload and request a resumable session; the shared field list
            // comes back for the uploaded file.
            return string.Format("https://{0}/upload{1}/files?uploadType=resumable&fields={2}", HOST, PATH, FileFields);
        }

        /// <summary>
        /// 用户信息和存储量
        /// </summary>
        /// <returns></returns>
        public string UserUrl()
        {
            return string.Format("https://{0}{1}/about", HOST, PATH);
        }

        /// <summary>
        /// 文件列表、搜索和创建文件夹
        /// </summary>
        /// <returns></returns>
        public string FilesUrl()
        {
            return string.Format("https://{0}{1}/files", HOST, PATH);
        }

        /// <summary>
        /// 单个文件（夹）的信息、修改和删除
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public string FileUrl(string fileId)
        {
            return string.Format("https://{0}{1}/files/{2}", HOST, PATH, fileId);
        }

        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public string CopyUrl(string fileId)
        {
            // Copy asks only for the new file's id.
            return string.Format("https://{0}{1}/files/{2}/copy?fields=id", HOST, PATH, fileId);
        }

        /// <summary>
        /// 下载文件内容
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public string DownloadUrl(string fileId)
        {
            // alt=media returns the file content rather than its metadata.
            return string.Format("https://{0}{1}/files/{2}?alt=media", HOST, PATH, fileId);
        }
    }
}
