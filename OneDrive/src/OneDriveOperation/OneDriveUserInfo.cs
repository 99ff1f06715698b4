/*
 * Fetches user information with a GET to the URL from OneDriveUtilities.UserInfoUrl, authorized by
 * the bearer token. A token that is null, empty or not a string is logged and yields null with no
 * request sent.
 */
using OneDrive.OneDriveUrl;
using HttpLib;
using OneDrive.OnedriveModel;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace OneDrive.OneDriveOperation
{
    public sealed class OneDriveUserInfo
    {

        public HttpResponse GetUserInfo<T>(T t)
        {
            var token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("oneDrive : token is empty");
                return null;
            }
            var helper = new OneDriveUtilities();
            var request = new HttpReqNetClient(helper.UserInfoUrl(), "GET");
            request.TimeOutSet(10000);
            request.AddHead("Authorization", string.Format("bearer {0}",token));
            return request.GetHttpResponse("");
        }
    }
}
