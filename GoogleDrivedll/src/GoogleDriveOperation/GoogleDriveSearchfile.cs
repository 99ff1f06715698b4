using System;
using System.Collections.Generic;
using System.Text;
using GoogleDrivedll.GoogleDriveUrl;
using HttpLib;
using ToolHelper.SysLog;

namespace GoogleDrivedll.GoogleDriveOperation
{
    /// <summary>
    /// google drive 查询文件
    /// </summary>
    public sealed class GoogleDriveSearchfile
    {
        /// <summary>
        /// 根据文件夹Id，分页查询子文件（文件夹和文件）
        /// </summary>
        /// <param name="t"></param>
        /// <param name="folderId"></param>
        /// <param name="limit"></param>
        /// <param name="next_page_token"></param>
        /// <returns></returns>
        public HttpResponse SearchFile<T>(T t, string folderId, int limit, string next_page_token)
        {
            // Returns null and sends no request when the token is not a non-empty string.
            string access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("google drive search file token is null.");
                return null;
            }
            Dictionary<string, string> param = new Dictionary<string, string>();
            // The query lists direct children of the folder and skips trashed ones. An empty or
            // "/" folder id means root.
            param.Add("q", string.Format("'{0}' in parents and trashed=false", this.FolderId(folderId)));
            param.Add("pageSize", limit.ToString());
            if (!string.IsNullOrEmpty(next_page_token))
            {
                // pageToken is sent only for pages after the first; the next token comes back as
                // nextPageToken.
                param.Add("pageToken", next_page_token);
            }
            return this.GetFiles(access_token, param);
        }

        /// <summary>
        /// 按名称搜索文件
        /// </summary>
        /// <param name="t"></param>
        /// <param name="text"></param>
        /// <param name="limit"></param>
        /// <param name="next_page_token"></param>
        /// <returns></returns>
        public HttpResponse SearchText<T>(T t, string text, int limit, string next_page_token)
        {
            string access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("google drive search text token is null.");
                return null;
            }
            Dictionary<string, string> param = new Dictionary<string, string>();
            // Backslashes are doubled before quotes are escaped, so the backslash added before a
            // quote is not doubled again. Example: it's becomes it\'s inside the quoted name. A
            // null text throws here.
            param.Add("q", string.Format("name contains '{0}' and trashed=false", text.Replace("\\", "\\\\").Replace("'", "\\'")));
            param.Add("pageSize", limit.ToString());
            if (!string.IsNullOrEmpty(next_page_token))
            {
                param.Add("pageToken", next_page_token);
            }
            return this.GetFiles(access_token, param);
        }

        /// <summary>
        /// 遍历用：查询文件夹下的子文件
        /// </summary>
        /// <param name="t"></param>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public HttpResponse SearchList<T>(T t, string folderId)
        {
            // This fetches one page of up to 1000 children; nextPageToken is not followed.
            return this.SearchFile(t, folderId, 1000, null);
        }

        /// <summary>
        /// 查询文件或文件夹的信息
        /// </summary>
        /// <param name="t"></param>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public HttpResponse SearchInfo<T>(T t, string fileId)
        {
            string access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("google drive search info token is null.");
                return null;
            }
            GoogleDriveUtilities drive = new GoogleDriveUtilities();
            // An empty or "/" id asks for the root folder's info.
            string url = string.Format("{0}?fields={1}", drive.FileUrl(this.FolderId(fileId)), GoogleDriveUtilities.FileFields);
            HttpReqNetClient netClient = new HttpReqNetClient(url, "GET");
            netClient.TimeOutSet(10000);
            netClient.AddHead("Authorization", string.Format("Bearer {0}", access_token));
            return netClient.GetHttpResponse("");
        }

        /// <summary>
        /// 发起文件列表请求
        /// </summary>
        /// <param name="access_token"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private HttpResponse GetFiles(string access_token, Dictionary<string, string> param)
        {
            // fields is added here, so callers must not put that key in param, or Dictionary.Add
            // throws. The same field list is used for single-file info.
            param.Add("fields", string.Format("nextPageToken,files({0})", GoogleDriveUtilities.FileFields));
            StringBuilder sbParams = new StringBuilder();
            foreach (string k in param.Keys)
            {
                sbParams.Append(k);
                sbParams.Append("=");
                // Values are percent-encoded; keys are used as is. The trailing "&" is trimmed
                // below.
                sbParams.Append(Uri.EscapeDataString(param[k]));
                sbParams.Append("&");
            }
            GoogleDriveUtilities drive = new GoogleDriveUtilities();
            string url = string.Format("{0}?{1}", drive.FilesUrl(), sbParams.ToString().TrimEnd('&'));
            HttpReqNetClient netClient = new HttpReqNetClient(url, "GET");
            netClient.TimeOutSet(10000);
            netClient.AddHead("Authorization", string.Format("Bearer {0}", access_token));
            return netClient.GetHttpResponse("");
        }

        /// <summary>
        /// 根目录为 root
        /// </summary>
        /// <param name="folderId"></param>
        /// <returns></returns>
        private string FolderId(string folderId)
        {
            return string.IsNullOrEmpty(folderId) || folderId == "/" ? "root" : folderId;
        }
    }
}
