using GoogleDrivedll.GoogleDriveModel;
using GoogleDrivedll.GoogleDrivePostData;
using GoogleDrivedll.GoogleDriveUrl;
using HttpLib;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace GoogleDrivedll.GoogleDriveOperation
{
    /// <summary>
    /// google drive 云盘内复制
    /// </summary>
    public class CoogleDriveCopyFile
    {
        /// <summary>
        /// 发起复制请求；google drive 不能直接复制文件夹，文件夹在目标下新建后逐个复制其子文件
        /// </summary>
        /// <param name="t"></param>
        /// <param name="src"></param>
        /// <param name="des"></param>
        /// <param name="name"></param>
        /// <param name="isFolder"></param>
        /// <returns>文件或新文件夹的 id</returns>
        public HttpResponse CopyFile<T>(T t, string src, string des, string name, bool isFolder)
        {
            // The token arrives as a generic value; anything that is not a non-empty string
            // returns null and sends no request.
            string access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("google drive copy token is null.");
                return null;
            }
            // Folders do not go through the copy endpoint. They are rebuilt instead: a new folder
            // is made under des, then each child is copied into it.
            if (isFolder)
            {
                return this.CopyFolder(access_token, src, des, name);
            }
            GoogleDriveUtilities drive = new GoogleDriveUtilities();
            GoogleDrivePD pd = new GoogleDrivePD();
            string postdata = pd.CopyData(des, name);

            // The copy URL asks only for id, so the response body holds just the new file's id.
            HttpReqNetClient netClient = new HttpReqNetClient(drive.CopyUrl(src), "POST");
            netClient.TimeOutSet(60000);
            netClient.ContentType("application/json; charset=utf-8");
            netClient.AddHead("Authorization", string.Format("Bearer {0}", access_token));
            return netClient.GetHttpResponse(postdata);
        }

        /// <summary>
        /// 新建文件夹并复制其子文件，出错时返回出错的响应
        /// </summary>
        /// <param name="access_token"></param>
        /// <param name="src"></param>
        /// <param name="des"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private HttpResponse CopyFolder(string access_token, string src, string des, string name)
        {
            // The new folder must exist first, because its id is the parent for every child copy.
            HttpResponse folder = new GoogleDriveCreateFilecs().CreateFolder(access_token, des, name);
            if (folder == null || folder.ResponseCode != "OK")
            {
                return folder;
            }
            string newId = SerializerHelper.DeserializeObject<GoogleDriveCreateResponse>(folder.ResponseBody).id;
            // Children come from one listing of at most 1000 entries, with trashed items left out.
            HttpResponse children = new GoogleDriveSearchfile().SearchList(access_token, src);
            if (children == null || children.ResponseCode != "OK")
            {
                return children;
            }
            GoogleSearchRoot childList = SerializerHelper.DeserializeObject<GoogleSearchRoot>(children.ResponseBody);
            if (childList.files != null)
            {
                foreach (GoogleFilesItem item in childList.files)
                {
                    // Subfolders recurse through CopyFile with isFolder true. The first failed
                    // child stops the loop and its response is returned; copies already made stay
                    // in place.
                    HttpResponse copied = this.CopyFile(access_token, item.id, newId, item.name, item.mimeType == GoogleDriveUtilities.FolderMimeType);
                    if (copied == null || copied.ResponseCode != "OK")
                    {
                        return copied;
                    }
                }
            }
            // On success the caller gets the create-folder response, so the id it reads is the new
            // folder's.
            return folder;
        }
    }
}
