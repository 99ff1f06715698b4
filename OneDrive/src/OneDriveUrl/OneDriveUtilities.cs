using System;

namespace OneDrive.OneDriveUrl
{
    /// <summary>
    /// OneDrive (Microsoft Graph) 请求地址
    /// </summary>
    public sealed class OneDriveUtilities
    {
        private string HOST = "graph.microsoft.com";
        private string PATH = "/v1.0/me/drive";

        /// <summary>
        /// 网盘信息
        /// </summary>
        public string UserInfoUrl()
        {
            return string.Format("https://{0}{1}", HOST, PATH);
        }

        /// <summary>
        /// 文件（夹）详情，删除、重命名、移动也用此地址
        /// </summary>
        public string ItemUrl(string fileId)
        {
            // The same item address serves details, delete, rename and move; fileId is inserted
            // without escaping.
            return string.Format("https://{0}{1}/items/{2}", HOST, PATH, fileId);
        }

        /// <summary>
        /// 文件夹下的子文件（夹），创建文件夹也用此地址
        /// </summary>
        public string ChildrenUrl(string folderId)
        {
            return string.Format("https://{0}{1}/items/{2}/children", HOST, PATH, folderId);
        }

        /// <summary>
        /// 关键字搜索
        /// </summary>
        public string SearchTextUrl(string text, int limit)
        {
            // Single quotes are doubled first because the text sits inside the quoted q='...'
            // literal, so "it's" becomes "it''s" before percent-escaping.
            var query = Uri.EscapeDataString(text.Replace("'", "''"));
            return string.Format("https://{0}{1}/root/search(q='{2}')?$top={3}", HOST, PATH, query, limit);
        }

        /// <summary>
        /// 复制文件（夹）
        /// </summary>
        public string CopyUrl(string fileId)
        {
            return string.Format("https://{0}{1}/items/{2}/copy", HOST, PATH, fileId);
        }

        /// <summary>
        /// 下载文件内容
        /// </summary>
        public string DownloadUrl(string fileId)
        {
            return string.Format("https://{0}{1}/items/{2}/content", HOST, PATH, fileId);
        }

        /// <summary>
        /// 创建上传会话
        /// </summary>
        public string UploadUrl(string parentId, string fileName)
        {
            // The file name is escaped because it sits in the path between ":/" and ":/"; parentId
            // is inserted as given.
            return string.Format("https://{0}{1}/items/{2}:/{3}:/createUploadSession", HOST, PATH, parentId, Uri.EscapeDataString(fileName));
        }

        /// <summary>
        /// 指定大小的缩略图
        /// </summary>
        public string ThumbUrl(string fileId, int w, int h)
        {
            // The size name is built from the arguments, so w = 100 and h = 100 select
            // "c100x100_Crop".
            return string.Format("https://{0}{1}/items/{2}/thumbnails?select=c{3}x{4}_Crop", HOST, PATH, fileId, w, h);
        }
    }
}
