/*
 * Lists a folder by sending a GET to listfolder with folderid as a query parameter. Empty, "root"
 * and "/" map to "0". When info is true the request also carries nofiles=1. It returns the raw
 * response, or null when the token is empty.
 */
using System.Collections.Generic;
using System.Text;
using HttpLib;

namespace PClouddll.PCloudOperation
{
    public sealed class PCloudFileSearch 
    {
    /// <summary>
    /// pCloud 搜索
    /// </summary>
    /// <param name="fileInfo">文件id  为空 时表示根目录</param>
    /// <returns></returns>
        public HttpResponse SearchFile<T>(T t, string fileInfo,bool info=false)
        {
            string token=t as string;
            if (string.IsNullOrEmpty(token))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("pCloud search : token is null");
                return null;
            }
            string id = "";
            if(string.IsNullOrEmpty(fileInfo) || fileInfo=="root" || fileInfo=="/")
            {
                id = "0";
            }
            else
            {
                id = fileInfo;
            }
            // The values are typed object so the integer 1 can sit beside the string id. Append
            // writes each value through its string form, giving for example
            // folderid=123&nofiles=1.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("folderid", id);
            if(info)
            {
                dic.Add("nofiles", 1);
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
                // Strips the final '&'; folderid is always present, so datas is never empty and
                // the query is always appended.
                datas = datas.Substring(0, datas.Length - 1);
            }
            PCloudUrl.PCloudUtilities p = new PCloudUrl.PCloudUtilities();
            string url = p.SearchUrl();
            if (!string.IsNullOrEmpty(datas))
            {
                url = string.Format("{0}?{1}", url, datas);
            }
            HttpReqNetClient client = new HttpReqNetClient(url, "GET");
            client.TimeOutSet(10000);
            client.AddHead("Authorization", string.Format("Bearer {0}",token ));
            return client.GetHttpResponse("");
        }
    }
}
