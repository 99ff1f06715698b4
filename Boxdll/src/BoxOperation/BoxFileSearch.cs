/*
 * Builds Box read requests: listing a folder's items with paging, full-text search with paging,
 * listing a folder with default paging, and fetching one folder's own metadata. Each method checks
 * the token passed as T and sends a GET with a 10-second timeout and a bearer header. The folder
 * methods map "root" and "/" to folder id "0". The three listing methods request the same seven
 * fields and join their parameters into a query string by the same loop.
 */
using System.Collections.Generic;
using System.Text;
using HttpLib;
using ToolHelper.Serializa;
using ToolHelper.SysLog;
using Boxdll.BoxUrl;

namespace Boxdll.BoxOperation
{
    public sealed class BoxFileSearch
    {
        /// <summary>
        /// 根据文件Id,查询子文件（文件夹和文件)
        /// </summary>
        /// <param name="t"></param>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public HttpResponse SearchFile<T>(T t, string fileId,int limit = 10, string next_page_token = null)
        {
            var access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("Box Search token is null.");
                return null;
            }
            // Here an empty or null id also means root, whereas SearchTraverse and SearchInfo map
            // only "root" and "/".
            if (fileId== "root" || fileId =="/" || string.IsNullOrEmpty(fileId))
            {
                fileId = "0";
            }
            // next_page_token is sent as the offset parameter, so it is a count of items to skip
            // rather than an opaque token; with limit 10 the third page is offset "20". A missing
            // value starts at 0.
            if (string.IsNullOrEmpty(next_page_token))
            {
                next_page_token = "0";
            }
            
            var bu = new BoxUtilities();
            string url = "";

            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("limit", limit.ToString());
            param.Add("offset", next_page_token);
            param.Add("fields", "size,id,name,type,parent,created_at,modified_at");
            url = bu.SearchFolderUrl(fileId);

            // Each pair is appended as key=value followed by '&', then the trailing '&' is cut,
            // giving limit=10, offset=0 and fields=size,id,... joined by '&' for the default
            // arguments.
            var queryStr = "";
            if (param != null && param.Count > 0)
            {
                StringBuilder stringBuilder = new StringBuilder();
                foreach (string key in param.Keys)
                {
                    stringBuilder.Append(key);
                    stringBuilder.Append("=");
                    stringBuilder.Append(param[key]);
                    stringBuilder.Append("&");
                }
                queryStr = stringBuilder.ToString();
                queryStr = queryStr.Substring(0, queryStr.Length - 1);
            }
            if (!string.IsNullOrEmpty(queryStr))
            {
                url = string.Format("{0}?{1}", url, queryStr);
            }
            var httpReq = new HttpReqNetClient(url, "GET");
            httpReq.TimeOutSet(10000);
            httpReq.AddHead("Authorization", $"Bearer {access_token}");
            return httpReq.GetHttpResponse("");
        }
        /// <summary>
        /// 搜索文件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="text"></param>
        /// <param name="limit"></param>
        /// <param name="next_page_token"></param>
        /// <returns></returns>
        public HttpResponse SearchText<T>(T t, string text,int limit = 10, string next_page_token = null)
        {
            var access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("Box Search text token is null.");
                return null;
            }
            if (string.IsNullOrEmpty(next_page_token))
            {
                next_page_token = "0";
            }
            var bu = new BoxUtilities();
            var url = bu.SearchTextUrl();
            Dictionary<string, string> param = new Dictionary<string, string>();
            // Only the search text is escaped, with EscapeDataString, so spaces and symbols in it
            // stay within the query value; null text becomes an empty query.
            param.Add("query", System.Uri.EscapeDataString(text ?? ""));
            param.Add("limit", limit.ToString());
            param.Add("offset", next_page_token);
            param.Add("fields", "size,id,name,type,parent,created_at,modified_at");
            var queryStr = "";
            if (param != null && param.Count > 0)
            {
                StringBuilder stringBuilder = new StringBuilder();
                foreach (string key in param.Keys)
                {
                    stringBuilder.Append(key);
                    stringBuilder.Append("=");
                    stringBuilder.Append(param[key]);
                    stringBuilder.Append("&");
                }
                queryStr = stringBuilder.ToString();
                queryStr = queryStr.Substring(0, queryStr.Length - 1);
            }
            if (!string.IsNullOrEmpty(queryStr))
            {
                url = string.Format("{0}?{1}", url, queryStr);
            }
            var httpReq = new HttpReqNetClient(url, "GET");
            httpReq.TimeOutSet(10000);
            httpReq.AddHead("Authorization", $"Bearer {access_token}");
            return httpReq.GetHttpResponse("");
        }
        /// <summary>
        /// Lists a folder's items with only the fields parameter, so Box's own defaults for limit
        /// and offset apply; a null folder is not mapped to root and produces a URL with an empty
        /// id.
        /// </summary>
        public HttpResponse SearchTraverse<T>(T t, string folder)
        {
            var access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("Box Search Traverse token is null.");
                return null;
            }
            if (folder== "root" || folder=="/")
            {
                folder = "0";
            }
            var bu = new BoxUtilities();
            string url = "";

            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("fields", "size,id,name,type,parent,created_at,modified_at");
            url = bu.SearchFolderUrl(folder);

            var queryStr = "";
            if (param != null && param.Count > 0)
            {
                StringBuilder stringBuilder = new StringBuilder();
                foreach (string key in param.Keys)
                {
                    stringBuilder.Append(key);
                    stringBuilder.Append("=");
                    stringBuilder.Append(param[key]);
                    stringBuilder.Append("&");
                }
                queryStr = stringBuilder.ToString();
                queryStr = queryStr.Substring(0, queryStr.Length - 1);
            }
            if (!string.IsNullOrEmpty(queryStr))
            {
                url = string.Format("{0}?{1}", url, queryStr);
            }
            var httpReq = new HttpReqNetClient(url, "GET");
            httpReq.TimeOutSet(10000);
            httpReq.AddHead("Authorization", $"Bearer {access_token}");
            return httpReq.GetHttpResponse("");
        }

        /// <summary>
        /// 查文件或文件件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        public HttpResponse SearchInfo<T>(T t, string folder)
        {
            // Fetches the folder object itself rather than its items, through the /folders/{id}
            // URL from BoxUtilities.SearchInfo.
            LogMessager.WriteInfo("Box Search Info Start.");
            var access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("Box Search text token is null.");
                return null;
            }
            if (folder== "root" || folder =="/")
            {
                folder = "0";
            }
            var bu = new BoxUtilities();
            var httpReq = new HttpReqNetClient(bu.SearchInfo(folder), "GET");
            httpReq.TimeOutSet(10000);
            httpReq.AddHead("Authorization", $"Bearer {access_token}");
            return httpReq.GetHttpResponse("");
        }
    }
}
