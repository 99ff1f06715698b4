/*
 * Fetches the signed-in account's profile and storage quota from Google Drive with a bearer token
 * and returns the raw HTTP response, which a caller can deserialize into UserInformation; it
 * returns null without any request when the token is missing or not a string.
 */
using GoogleDrivedll.GoogleDriveUrl;
using HttpLib;
using System.Collections.Generic;
using ToolHelper.SysLog;

namespace GoogleDrivedll.GoogleDriveOperation
{
    public sealed class GoogleDriveUserInfo
    {
        public HttpResponse GetUserInfo<T>(T t)
        {
            string token = t as string;

            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("google drive get user info tokrn is empty");
                return null;
            }

            Dictionary<string, string> dicParams = new Dictionary<string, string>();

            // The fields filter limits the reply to the two parts that UserInformation maps.
            dicParams.Add("fields", "storageQuota,user");


            // Pairs are joined as key=value& and the trailing ampersand is cut, so the single pair
            // here gives "fields=storageQuota,user".
            string strParams = string.Empty;
            if (dicParams != null && dicParams.Count > 0)
            {
                System.Text.StringBuilder sbParams = new System.Text.StringBuilder();
                foreach (string k in dicParams.Keys)
                {
                    sbParams.Append(k);
                    sbParams.Append("=");
                    sbParams.Append(dicParams[k]);
                    sbParams.Append("&");
                }
                strParams = sbParams.ToString();
                strParams = strParams.Substring(0, strParams.Length - 1);
            }

            GoogleDriveUtilities drive = new GoogleDriveUtilities();
            string url = drive.UserUrl();

            // 是否存在参数
            if (!string.IsNullOrEmpty(strParams))
            {
                url = string.Format("{0}?{1}", url, strParams);
            }

            HttpReqNetClient netClient = new HttpReqNetClient(url, "GET");

            netClient.TimeOutSet(10000);

            netClient.AddHead("Authorization", string.Format("Bearer {0}", token));

            // A GET carries no body, hence the empty string.
            return netClient.GetHttpResponse("");
        }
    }
}
