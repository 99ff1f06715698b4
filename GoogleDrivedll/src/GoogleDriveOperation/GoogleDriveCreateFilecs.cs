using GoogleDrivedll.GoogleDrivePostData;
using GoogleDrivedll.GoogleDriveUrl;
using HttpLib;
using ToolHelper.SysLog;

namespace GoogleDrivedll.GoogleDriveOperation
{
    /// <summary>
    /// google drive 创建文件夹
    /// </summary>
    public sealed class GoogleDriveCreateFilecs
    {
        /// <summary>
        /// 在父文件夹下创建文件夹
        /// </summary>
        /// <param name="t"></param>
        /// <param name="parentId"></param>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public HttpResponse CreateFolder<T>(T t, string parentId, string folderName)
        {
            // Returns null and sends no request when the token is not a non-empty string.
            string access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("google drive Create Folder token is null");
                return null;
            }
            GoogleDriveUtilities drive = new GoogleDriveUtilities();
            GoogleDrivePD pd = new GoogleDrivePD();
            string postdata = pd.CreateFolderData(parentId, folderName);

            // fields=id limits the response to the new folder's id, which CopyFolder reads. An
            // empty or "/" parent becomes root in the post data.
            HttpReqNetClient netClient = new HttpReqNetClient(drive.FilesUrl() + "?fields=id", "POST");
            netClient.TimeOutSet(60000);
            netClient.ContentType("application/json; charset=utf-8");
            netClient.AddHead("Authorization", string.Format("Bearer {0}", access_token));
            return netClient.GetHttpResponse(postdata);
        }
    }
}
