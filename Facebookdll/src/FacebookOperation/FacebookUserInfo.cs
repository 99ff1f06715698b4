/*
 * Requests user information: the token is cast from the generic argument and checked, then passed
 * to FacebookUtilities.GetUserinfoUrl to build the URL, which is sent as a GET whose raw
 * HttpResponse is returned.
 */
using HttpLib;

using Facebookdll.FacebookUrl;

using ToolHelper.SysLog;

namespace Facebookdll.FacebookOperation
{
    /// <summary>
    /// 共有类，用于搜索 Facebook 用户的信息
    /// </summary>
    public sealed class FacebookUserInfo
    {
        /// <summary>
        /// 获得 Facebook 用户的信息
        /// </summary>
        /// <typeparam name="T">Token</typeparam>
        /// <param name="t">传入的 Token</param>
        /// <returns>GetHttpResponse</returns>
        public HttpResponse GetUserInfo<T>(T t)
        {
            // A non-string T or an empty token logs a message and returns null instead of a
            // response.
            string _token = t as string;
            if(string.IsNullOrEmpty(_token))
            {
                LogMessager.WriteInfo("facebook : token is empty");
                return null;
            }

            FacebookUtilities _f = new FacebookUtilities();
            var httpReq = new HttpReqNetClient(_f.GetUserinfoUrl(_token), "GET");
            httpReq.TimeOutSet(10000);
            return httpReq.GetHttpResponse("");
        }
    }
}
