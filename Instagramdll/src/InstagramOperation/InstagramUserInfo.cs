/*
 * Fetches the account behind a token from the users/self endpoint over HTTPS and deserializes it
 * into InstagramAccountInfo. It returns null for an empty token, an empty response or a null
 * deserialization result, and it logs and rethrows request or parsing exceptions.
 */
using Instagramdll.InstagramModel;
using ToolHelper.SysLog;
using System;
using HttpLib;
using ToolHelper.Serializa;

namespace Instagramdll.InstagramOperation
{
    public sealed class InstagramUserInfo
    {
        /// <summary>
        /// 获取用户的信息
        /// </summary>
        /// <returns></returns>
        public InstagramAccountInfo GetUserInfo<T>(T t)
        {
            LogMessager.WriteInfo("Instagram get user info start");

            string token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("facebook : token is empty");
                return null;
            }
            string hostname = "api.instagram.com";
            string uri = string.Format("/v1/users/self/?access_token={0}", token);
            NetClient client = new NetClient();

            try
            {
                // The true argument requests HTTPS; the token travels in the query string.
                string response = client.GET(hostname, uri,true);
                if (!string.IsNullOrEmpty(response))
                {
                    var result = SerializerHelper.DeserializeObject<InstagramAccountInfo>(response);
                    // A null deserialization result is not returned here; control leaves the try
                    // block and reaches the final return null.
                    if (result != null)
                        return result;
                }
                else
                {
                    return null;
                }
            }

            catch (Exception exc)
            {
                LogMessager.WriteInfo("Instagram webexception:" + exc.Message);
                throw;
            }
            finally
            {
                // The client is disposed in finally, so it is released on success, on the early
                // returns and when an exception is rethrown.
                client.Dispose();
                client = null;
            }
            return null;
        }
    }
}
