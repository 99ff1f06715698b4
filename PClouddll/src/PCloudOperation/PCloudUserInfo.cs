/*
 * Fetches account details from the userinfo endpoint with the bearer token, using the client
 * constructor that takes no explicit method. It returns the raw response, or null when the token
 * is empty.
 */
using HttpLib;

namespace PClouddll.PCloudOperation
{
    public sealed class PCloudUserInfo
    {
        public HttpResponse GetUserInfo<T>(T t)
        {
            string token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("pCloud token is empty");
                return null;
            }
            PCloudUrl.PCloudUtilities p = new PCloudUrl.PCloudUtilities();
            HttpReqNetClient client = new HttpReqNetClient(p.UserInfoUrl());
            client.TimeOutSet(10000);
            client.AddHead("Authorization", string.Format("Bearer {0}", token));
            return client.GetHttpResponse("");
        }
    }
}
