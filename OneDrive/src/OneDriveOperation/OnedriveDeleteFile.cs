using HttpLib;
using OneDrive.OneDriveUrl;
using ToolHelper.SysLog;

namespace OneDrive.OneDriveOperation
{
    public sealed class OnedriveDeleteFile
    {
        /// <summary>
        /// 删除文件或文件夹，成功返回 NoContent
        /// </summary>
        public HttpResponse DeleteFileOrFolder<T>(T t, string fileId)
        {
            // The token arrives as a generic T; only a non-empty string is used, and anything else
            // returns null before any request is sent.
            var token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("Onedrive delete file token is null");
                return null;
            }
            var helper = new OneDriveUtilities();
            var request = new HttpReqNetClient(helper.ItemUrl(fileId), "DELETE");
            // Ten-second timeout for the DELETE call.
            request.TimeOutSet(10000);
            request.AddHead("Authorization", string.Format("Bearer {0}", token));
            return request.GetHttpResponse("");
        }
    }
}
