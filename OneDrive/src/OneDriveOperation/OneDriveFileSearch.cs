using HttpLib;
using OneDrive.OneDriveUrl;
using ToolHelper.SysLog;

namespace OneDrive.OneDriveOperation
{
    public sealed class OneDriveFileSearch
    {
        /// <summary>
        /// 关键字搜索，nextLink 不为空时取下一页
        /// </summary>
        public HttpResponse SearchText<T>(T t, string text, int limit, string nextLink)
        {
            var token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("Onedrive search text token is null");
                return null;
            }
            var helper = new OneDriveUtilities();
            // nextLink is the absolute URL from the previous page and already holds the query, so
            // text and limit are ignored when it is set.
            var url = string.IsNullOrEmpty(nextLink) ? helper.SearchTextUrl(text, limit) : nextLink;
            return Get(url, token);
        }

        /// <summary>
        /// 分页查询文件夹下的子文件（夹），nextLink 不为空时取下一页
        /// </summary>
        public HttpResponse SearchFile<T>(T t, string folderId, int limit, string nextLink)
        {
            var token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("Onedrive search file token is null");
                return null;
            }
            var helper = new OneDriveUtilities();
            // Example: limit 50 gives "<children url>?$top=50". Later pages come from nextLink.
            var url = string.IsNullOrEmpty(nextLink) ? string.Format("{0}?$top={1}", helper.ChildrenUrl(RootId(folderId)), limit) : nextLink;
            return Get(url, token);
        }

        /// <summary>
        /// 查询文件夹下的子文件（夹）
        /// </summary>
        public HttpResponse SearchList<T>(T t, string folderId)
        {
            var token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("Onedrive search list token is null");
                return null;
            }
            var helper = new OneDriveUtilities();
            return Get(helper.ChildrenUrl(RootId(folderId)), token);
        }

        /// <summary>
        /// 查询文件（夹）详情
        /// </summary>
        public HttpResponse SearchInfo<T>(T t, string fileId)
        {
            var token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("Onedrive search info token is null");
                return null;
            }
            var helper = new OneDriveUtilities();
            return Get(helper.ItemUrl(RootId(fileId)), token);
        }

        /// <summary>
        /// Null, "" and "/" map to the "root" alias. Other ids pass through unchanged.
        /// </summary>
        private string RootId(string fileId)
        {
            return string.IsNullOrEmpty(fileId) || fileId == "/" ? "root" : fileId;
        }

        /// <summary>
        /// Every query here is a GET with an empty body and a 10 s timeout.
        /// </summary>
        private HttpResponse Get(string url, string token)
        {
            var request = new HttpReqNetClient(url, "GET");
            request.TimeOutSet(10000);
            request.AddHead("SdkVersion", "Graph-dotnet-1.6.2");
            request.AddHead("Authorization", string.Format("Bearer {0}", token));
            return request.GetHttpResponse("");
        }
    }
}
