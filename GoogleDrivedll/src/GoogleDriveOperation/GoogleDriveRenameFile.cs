using GoogleDrivedll.GoogleDrivePostData;
using GoogleDrivedll.GoogleDriveUrl;
using HttpLib;
using ToolHelper.SysLog;

namespace GoogleDrivedll.GoogleDriveOperation
{
    /// <summary>
    /// google drive 重命名
    /// </summary>
    public sealed class GoogleDriveRenameFile
    {
        /// <summary>
        /// 发起重命名请求
        /// </summary>
        /// <param name="t"></param>
        /// <param name="fileId"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public HttpResponse ReNameFile<T>(T t, string fileId, string newName)
        {
            // Returns null and sends no request when the token is not a non-empty string.
            string access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("google drive rename token is null.");
                return null;
            }
            GoogleDriveUtilities drive = new GoogleDriveUtilities();
            GoogleDrivePD pd = new GoogleDrivePD();
            // The body carries only name, so other metadata is left as is.
            string postdata = pd.RenameData(newName);

            // fields=id trims the response to the file id.
            HttpReqNetClient netClient = new HttpReqNetClient(drive.FileUrl(fileId) + "?fields=id", "PATCH");
            netClient.TimeOutSet(10000);
            netClient.ContentType("application/json; charset=utf-8");
            netClient.AddHead("Authorization", string.Format("Bearer {0}", access_token));
            return netClient.GetHttpResponse(postdata);
        }
    }
}
