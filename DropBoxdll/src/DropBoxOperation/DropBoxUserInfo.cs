/*
 * Fetches the Dropbox account's space information with a bearer-token POST and hands the raw
 * HttpResponse back for the caller to parse.
 */
using DropBoxdll.DropboxUrl;
using HttpLib;

namespace DropBoxdll.DropBoxOperation
{
  public sealed class DropBoxUserInfo
    {
     
        /// <summary>
        /// get userinfo
        /// </summary>     
        /// <returns>userinfo</returns>
        public HttpResponse GetUserInfo<T>(T t)
        {
            // A non-string T or an empty token returns null without sending any request, so
            // callers must handle null.
            var token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("dropbox get user info token is empty");
#pragma warning disable CS1587 // XML comment is not placed on a valid language element
                return null;
#pragma warning restore CS1587 // XML comment is not placed on a valid language element
            }
#pragma warning disable CS1587 // XML comment is not placed on a valid language element
            /// 获取space space url           
#pragma warning restore CS1587 // XML comment is not placed on a valid language element
            DropboxUtilities url = new DropboxUtilities();
            var spaceurl = url.UserSpaceUrl();
#pragma warning disable CS1587 // XML comment is not placed on a valid language element
            /// 获取account url
#pragma warning restore CS1587 // XML comment is not placed on a valid language element
            var accounturl = url.UserAccountUrl();
            // The request goes to the space URL, and Authorization is the only header added.
            HttpReqNetClient httpclient = new HttpReqNetClient(spaceurl, "POST");
            httpclient.TimeOutSet(10000);
            httpclient.AddHead("Authorization", string.Format("Bearer {0}", token));
            // No status check is done here; the body is empty and the response is returned as is.
            return httpclient.GetHttpResponse("");          
        }
    }
}
