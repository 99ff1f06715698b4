namespace Boxdll.BoxOperation
{
    using ToolHelper.Serializa;

    public sealed class BoxUserInfo
    {
        public HttpLib.HttpResponse GetUserInfo<T>(T t)
        {
            string token = t as string;
            if (string.IsNullOrWhiteSpace(token))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("box get user info tokrn is empty");
                return null;
            }
            BoxUrl.BoxUtilities boxurl = new BoxUrl.BoxUtilities();
            HttpLib.HttpReqNetClient reqclient = new HttpLib.HttpReqNetClient(boxurl.userUrl(), "GET");
            reqclient.TimeOutSet(10000);
            reqclient.AddHead("Authorization", $"Bearer {token}");
            return reqclient.GetHttpResponse("");
        }
    }
}
