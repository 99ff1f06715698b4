using CloudObject;
using GoogleDrivedll.GoogleDriveUrl;
using HttpLib;
using ToolHelper.SysLog;

namespace GoogleDrivedll.GoogleDriveOperation
{
    /// <summary>
    /// google drive 移动文件（夹）
    /// </summary>
    public sealed class GoogleDriveMoveFile
    {
        /// <summary>
        /// 发起移动请求：加入目标文件夹，移出原父文件夹
        /// </summary>
        /// <param name="t"></param>
        /// <param name="src"></param>
        /// <param name="desId"></param>
        /// <returns></returns>
        public HttpResponse MovingFile<T>(T t, FileInformation src, string desId)
        {
            // Returns null and sends no request when the token is empty or src is null.
            string access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("google drive move file token is empty");
                return null;
            }
            if (src == null)
            {
                LogMessager.WriteInfo("google drive move file src is empty");
                return null;
            }
            // An empty or "/" target means the drive root.
            if (string.IsNullOrEmpty(desId) || desId == "/")
            {
                desId = "root";
            }
            GoogleDriveUtilities drive = new GoogleDriveUtilities();
            // Moving is a metadata PATCH: addParents names the target and removeParents the old
            // parent. When ParentId is empty, the old parent is not removed.
            string url = string.Format("{0}?fields=id&addParents={1}", drive.FileUrl(src.FileId), desId);
            if (!string.IsNullOrEmpty(src.ParentId))
            {
                url = string.Format("{0}&removeParents={1}", url, src.ParentId);
            }
            HttpReqNetClient netClient = new HttpReqNetClient(url, "PATCH");
            netClient.TimeOutSet(10000);
            netClient.ContentType("application/json; charset=utf-8");
            netClient.AddHead("Authorization", string.Format("Bearer {0}", access_token));
            // An empty JSON object is sent as the body; only the query changes the parents.
            return netClient.GetHttpResponse("{}");
        }
    }
}
