/*
 * Moves iCloud Drive items to the trash by posting each item's etag and drivewsid to the
 * moveItemsToTrash endpoint under hostUrl, then deserializes the reply into
 * iCloudRenameGetItemsData. The request is built by hand with HttpWebRequest. Authentication comes
 * from the given CookieContainer, or from a raw Cookie header holding cookieStr when the container
 * is null. The result is null whenever the request throws, the status is not 200, or the body is
 * empty. Error responses are read and their status logged, but they are never parsed.
 */
using AnyTrans_for_Cloud.iCloud.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using ToolHelper.Serializa;
using ToolHelper.SysLog;
using AnyTrans_for_Cloud.Model.CloudDetail;

namespace AnyTrans_for_Cloud.iCloud.Operation
{
    public class iCloudDeleteManager
    {
        /// <summary>
        /// The endpoint path is appended directly after hostUrl and begins with a slash, so hostUrl
        /// is expected to be a scheme-and-host prefix.
        /// </summary>
        public static iCloudRenameGetItemsData DeleteDriverItemsInfo(List<CloudDetailEntityModel> deleteItems, string hostUrl, string clientId, string dsid, CookieContainer cookieContainer, string cookieStr = "")
        {
            iCloudRenameGetItemsData model = null;
            string getResult = "";
            try
            {
                //deleteid
                List<moveItemModel> moveitemList = new List<moveItemModel>();
                foreach (CloudDetailEntityModel item in deleteItems)
                {
                    moveItemModel moveitem = new moveItemModel();
                    moveitem.etag = item.Etag;
                    moveitem.drivewsid = item.Drivewsid;
                    // Each item's drivewsid is reused as its clientId in the request.
                    moveitem.clientId = item.Drivewsid;
                    moveitemList.Add(moveitem);
                }
                iCloudDeletePostData postData = new iCloudDeletePostData();
                postData.items = moveitemList;
                StringBuilder jsonbld = new StringBuilder();
                jsonbld.Append(SerializerHelper.SerializerObject(postData));
                string userAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/40.0.2214.93 Safari/537.36";
                string postJson = jsonbld.ToString();
                StringBuilder strBld = new StringBuilder();
                strBld.Append(hostUrl);
                strBld.Append(String.Format("/moveItemsToTrash?clientBuildNumber=18BProject92&clientMasteringNumber=18B55&clientId={0}&dsid={1}", clientId, dsid));

                HttpWebRequest request = WebRequest.Create(strBld.ToString()) as HttpWebRequest;
                request.Accept = "*/*";
                request.ContentType = "text/plain";
                request.Method = "Post";
                request.UserAgent = userAgent;
                request.ContentLength = postJson.Length;
                request.Headers.Add("Origin", "https://www.icloud.com");
                // When a container is supplied, cookieStr is ignored entirely.
                if (cookieContainer == null)
                {
                    request.Headers.Add("Cookie", cookieStr);
                }
                else
                {
                    request.CookieContainer = cookieContainer;
                }
                using (StreamWriter sw = new StreamWriter(request.GetRequestStream()))
                {
                    sw.Write(postJson);
                }
                try
                {
                    HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                    // Only a 200 response is parsed; any other success code leaves model null.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream stream = response.GetResponseStream())
                        {
                            using (StreamReader streamRead = new StreamReader(stream, Encoding.UTF8))
                            {
                                getResult = streamRead.ReadToEnd();
                            }
                        }
                        if (!String.IsNullOrEmpty(getResult))
                        {
                            model = SerializerHelper.DeserializeObject<iCloudRenameGetItemsData>(getResult);
                        }
                    }
                }
                catch (WebException exp)
                {
                    HttpWebResponse response = exp.Response as HttpWebResponse;
                    // A 401 response is neither read nor logged. For other error statuses the body
                    // is read into getResult but only the status code is logged, and model stays
                    // null.
                    if (response.StatusCode != HttpStatusCode.Unauthorized)
                    {
                        using (Stream stream = response.GetResponseStream())
                        {
                            using (StreamReader streamRead = new StreamReader(stream, Encoding.UTF8))
                            {
                                getResult = streamRead.ReadToEnd();
                            }
                        }
                        LogMessager.WriteInfo(String.Format("DeleteDriverItemsInfo method check result:{0}", response.StatusCode.ToString()));
                    }
                }
                catch (Exception) {
                }
            }
            catch (Exception exp)
            {
                // Errors while building or sending the request, such as a malformed URL or a
                // failed request stream, end up here and yield null.
                LogMessager.WriteInfo("DeleteDriverItemsInfo Exception:" + exp.Message);
            }
            return model;
        }
    }
}
