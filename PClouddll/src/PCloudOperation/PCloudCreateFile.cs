/*
 * Creates a named folder under a parent folder id by sending a GET to the createfolder endpoint
 * with a bearer token. It returns the raw response, or null when the token or the name is missing.
 * A parent id of "root", "/" or empty becomes "0", the top-folder id that the other operations
 * here also use.
 */
using System.Collections.Generic;
using System.Text;
using HttpLib;

namespace PClouddll.PCloudOperation
{
    public sealed class PCloudCreateFile
    {
        public HttpResponse CreateFolder<T>(T t, string fileInfo, string folderName)
        {
            // The token arrives as a generic argument; the as-cast gives null for any non-string
            // T, and the check below treats that like an empty token.
            string token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("PCloud create token is empty");
                return null;
            }
            if (string.IsNullOrEmpty(folderName))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("PCloud : folderName is null.");
                return null;
            }
            string id = "";
            if(fileInfo== "root" || fileInfo=="/" || string.IsNullOrEmpty(fileInfo))
            {
                id = "0";
            }
            else
            {
                id = fileInfo;
            }
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("folderid", id);
            dic.Add("name", folderName);
            string datas = "";
            if (dic != null && dic.Count > 0)
            {
                StringBuilder s = new StringBuilder();
                
                foreach (string k in dic.Keys)
                {
                    s.Append(k);
                    s.Append("=");
                    // Only the values are percent-encoded, so a name such as "a b&c" is sent as
                    // name=a%20b%26c; the keys are fixed literals.
                    s.Append(System.Uri.EscapeDataString(dic[k]));
                    s.Append("&");
                }
                datas = s.ToString();
                // Drops the trailing '&' left by the loop; dic always holds two entries here, so
                // datas is never empty.
                datas = datas.Substring(0, datas.Length - 1);
            }
            PCloudUrl.PCloudUtilities p = new PCloudUrl.PCloudUtilities();
            string url = p.CreateUrl();
            if (!string.IsNullOrEmpty(datas))
            {
                url = string.Format("{0}?{1}", url, datas);
            }
            HttpReqNetClient client = new HttpReqNetClient(url, "GET");
            client.TimeOutSet(10000);
            client.AddHead("Authorization", string.Format("Bearer {0}", token));
            return client.GetHttpResponse("");
        }
    }
}
