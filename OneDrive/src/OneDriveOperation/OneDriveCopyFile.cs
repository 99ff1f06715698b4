using System.Threading;
using HttpLib;
using OneDrive.OneDriveUrl;
using OneDrive.OnedriveModel;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace OneDrive.OneDriveOperation
{
    /// <summary>
    /// Copies run on the server in the background. CopyFile only starts one, and ResourceId polls
    /// the returned monitor address until it ends.
    /// </summary>
    public sealed class OneDriveCopyFile
    {
        /// <summary>
        /// 复制文件（夹）到目标文件夹，成功返回 Accepted，ResponseBody 为查询复制进度的地址（Location）
        /// </summary>
        public HttpResponse CopyFile<T>(T t, string src, string des, string name)
        {
            // T must be a string token. Any other type casts to null, so nothing is sent and null
            // is returned.
            var token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("Onedrive copy file token is null");
                return null;
            }
            var helper = new OneDriveUtilities();
            var copy = new CopyPostData { parentReference = new ParentReference { id = des }, name = name };
            var request = new HttpReqNetClient(helper.CopyUrl(src), "POST");
            request.TimeOutSet(10000);
            request.ContentType("application/json");
            request.AddHead("Authorization", string.Format("Bearer {0}", token));
            // The Location header of the reply is the monitor address to pass to ResourceId.
            return request.GetHttpResponseHead("Location", SerializerHelper.SerializerObject(copy));
        }

        /// <summary>
        /// 查询复制进度直到完成，返回新文件Id，失败返回空
        /// </summary>
        /// <param name="monitorUrl">复制进度地址</param>
        public string ResourceId(string monitorUrl)
        {
            if (string.IsNullOrEmpty(monitorUrl))
            {
                LogMessager.WriteInfo("Onedrive copy file monitor url is empty");
                return "";
            }
            // Polls once a second, each request with a 10 s timeout. It returns only when the
            // status leaves notStarted/inProgress or a request fails.
            while (true)
            {
                var request = new HttpReqNetClient(monitorUrl, "GET");
                request.TimeOutSet(10000);
                var response = request.GetHttpResponse("");
                if (response == null || (response.ResponseCode != "OK" && response.ResponseCode != "Accepted"))
                {
                    LogMessager.WriteInfo("Onedrive copy file monitor error : " + response?.ResponseCode);
                    return "";
                }
                var status = SerializerHelper.DeserializeObject<CopyResponseData>(response.ResponseBody);
                if (status == null || (status.status != "notStarted" && status.status != "inProgress"))
                {
                    // Only "completed" yields the new item id. Any other status or an unreadable
                    // body gives "".
                    return status != null && status.status == "completed" ? status.resourceId : "";
                }
                Thread.Sleep(1000);
            }
        }
    }
}
