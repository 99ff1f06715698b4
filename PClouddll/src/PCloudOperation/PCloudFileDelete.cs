/*
 * Deletes a file or folder by id. A single is_folder flag picks both the fileid or folderid
 * parameter and the deletefile or deletefolderrecursive endpoint. The parameter is appended as a
 * query string and sent by POST with a bearer token. It returns the raw response, or null when the
 * token is empty or the id is null.
 */
using System.Collections.Generic;
using System.Text;
using HttpLib;

namespace PClouddll.PCloudOperation
{
    /// <summary>
    /// pCloud文件删除文件和文件夹
    /// </summary>
    public sealed class PCloudFileDelete
    {
        /// <summary>
        /// 删除pcloud 文件和文件夹
        /// fileInfo
        /// is_folder true : 文件夹
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="is_folder"></param>
        /// <returns></returns>
        public HttpResponse DeleteFileOrFolder<T>(T t, string fileInfo, bool is_folder)
        {
            string token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("pcloud delete : token is empty");
                return null;
            }
            // Only null is rejected here, unlike the empty-string check applied to the token.
            if (fileInfo == null)
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("pcloud delete : fileInfo is null");
                return null;
            }
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // The flag must match the kind of id, because it chooses the parameter name here and
            // the endpoint further down.
            if (is_folder)
            {
                //文件夹
                dic.Add("folderid", fileInfo);
            }
            else
            {
                //文件
                dic.Add("fileid", fileInfo);
            }
            string datas = "";
            if (dic != null && dic.Count > 0)
            {
                StringBuilder s = new StringBuilder();
                foreach (string k in dic.Keys)
                {
                    s.Append(k);
                    s.Append("=");
                    s.Append(dic[k]);
                    s.Append("&");
                }
                datas = s.ToString();
                // Removes the trailing '&'; with a single entry the result looks like
                // folderid=123.
                datas = datas.Substring(0, datas.Length - 1);
            }
            string url = "";
            PCloudUrl.PCloudUtilities p = new PCloudUrl.PCloudUtilities();
            if (is_folder)
            {
                url = p.DeleteFolderUrl();
            }
            else
            {
                url = p.DeleteFileUrl();
            }
            if (!string.IsNullOrEmpty(datas))
            {
                url = string.Format("{0}?{1}", url, datas);
            }
            // The parameters travel in the query string even though the method is POST, and an
            // empty string is handed to GetHttpResponse.
            HttpReqNetClient client = new HttpReqNetClient(url, "POST");
            client.TimeOutSet(10000);
            client.AddHead("Authorization", string.Format("Bearer {0}", token));
            return client.GetHttpResponse("");
        }
    }
}
