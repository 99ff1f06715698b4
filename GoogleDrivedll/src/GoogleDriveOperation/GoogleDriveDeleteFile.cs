using GoogleDrivedll.GoogleDriveUrl;
using HttpLib;
using ToolHelper.SysLog;

namespace GoogleDrivedll.GoogleDriveOperation
{
    /// <summary>
    /// google drive 删除文件（夹）
    /// </summary>
    public sealed class GoogleDriveDeleteFile
    {
        /// <summary>
        /// 发起删除文件或者文件夹请求，成功返回 NoContent
        /// </summary>
        /// <param name="t"></param>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public HttpResponse DeleteFileOrFolder<T>(T t, string fileId)
        {
            // A token that is not a non-empty string returns null and sends nothing.
            string access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("google drive delete file token is null.");
                return null;
            }
            GoogleDriveUtilities drive = new GoogleDriveUtilities();
            // The body is empty, so no content type is set. Success is NoContent rather than OK.
            HttpReqNetClient netClient = new HttpReqNetClient(drive.FileUrl(fileId), "DELETE");
            netClient.TimeOutSet(10000);
            netClient.AddHead("Authorization", string.Format("Bearer {0}", access_token));
            return netClient.GetHttpResponse("");
        }
    }
}
