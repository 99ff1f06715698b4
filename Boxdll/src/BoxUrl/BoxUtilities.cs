/*
 * Builds the Box API URLs used by the operation classes. Every method returns a string; all except
 * the two upload URLs join the host, the /2.0 version path and a resource path. Ids are inserted
 * as given without escaping, so callers pass Box ids, with "0" for the root folder. The instance
 * holds only two fixed fields, so a fresh one per call costs nothing.
 */
namespace Boxdll.BoxUrl
{
    public sealed class BoxUtilities
    {
        /// <summary>
        /// HOST and PATH are the only shared values; changing them changes every URL below except
        /// the upload ones, which name their host directly.
        /// </summary>
        private string HOST = "api.box.com";
        private string PATH = "/2.0";


        /// <summary>
        /// 根据文件夹Id，查询文件夹下的子文件
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public string SearchFolderUrl(string fileId)
        {
            return string.Format("https://{0}{1}/folders/{2}/items", HOST, PATH, fileId);
        }

        /// <summary>
        /// 根据搜索文件字符进行搜索
        /// </summary>
        /// <returns></returns>
        public string SearchTextUrl()
        {
            return string.Format("https://{0}{1}/search", HOST, PATH);
        }
        /// <summary>
        /// 查询文件夹属性
        /// </summary>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public string SearchInfo(string folderId)
        {
            return string.Format("https://{0}{1}/folders/{2}", HOST, PATH, folderId);
        }

        public string CreateUrl()
        {
            return string.Format("https://{0}{1}/folders", HOST, PATH);
        }
        /// <summary>
        /// 复制文件或者文件夹
        /// </summary>
        /// <param name="des"></param>
        /// <param name="isFolder"></param>
        /// <returns></returns>
        public string CopyfileUrl(string des,bool isFolder)
        {
            string url = "";
            if (isFolder)
            {
                url = string.Format("https://{0}{1}/folders/{2}/copy", HOST, PATH, des);
            }
            else
            {
                url = string.Format("https://{0}{1}/files/{2}/copy", HOST, PATH, des);
            }
            return url;
        }
        /// <summary>
        /// 根据id删除文件夹
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public string DeleteFolderUrl(string fileId)
        {
            // recursive=true lets Box delete a folder that still has contents.
            return string.Format("https://{0}{1}/folders/{2}?recursive=true", HOST, PATH, fileId);
        }
        /// <summary>
        /// 根据id删除文件
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public string DeleteFileUrl(string fileId)
        {
            return string.Format("https://{0}{1}/files/{2}?recursive=true", HOST, PATH, fileId);
        }
        /// <summary>
        /// 移动文件夹
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public string MoveFoldderUrl(string fileId)
        {
            // Also serves renames, since Box updates both name and parent through a PUT on the
            // item URL.
            return string.Format("https://{0}{1}/folders/{2}", HOST, PATH, fileId);
        }
        public string MoveFileUrl(string fileId)
        {
            return string.Format("https://{0}{1}/files/{2}", HOST, PATH, fileId);
        }
        /// <summary>
        /// 重命名文件夹
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public string RenameFolderUrl(string fileId)
        {
            return string.Format("https://{0}{1}/folders/{2}", HOST, PATH, fileId);
        }
        public string RenameFileUrl(string fileId)
        {
            return string.Format("https://{0}{1}/files/{2}", HOST, PATH, fileId);
        }
        /// <summary>
        /// Upload URLs use the separate upload host, hence a literal string instead of HOST and
        /// PATH.
        /// </summary>
        public string UpsmallFile()
        {
            return "https://upload.box.com/api/2.0/files/content";
        }
        public string UplargeFile()
        {
            return "https://upload.box.com/api/2.0/files/upload_sessions";
        }

        public string userUrl()
        {
            // Points at the profile of the user who owns the bearer token sent with the request.
            return string.Format("https://{0}{1}/users/me", HOST, PATH);
        }

        public string ThumbnailUrl(string fileId,string suffix,int w,int h)
        {
            // Placeholder {4} is the height and {5} the width, so ThumbnailUrl("7", "jpg", 64, 32)
            // gives .../files/7/thumbnail.jpg?min_height=32&min_width=64.
            return string.Format("https://{0}{1}/files/{2}/thumbnail.{3}?min_height={4}&min_width={5}", HOST, PATH, fileId,suffix,h,w);
        }
    }
}
