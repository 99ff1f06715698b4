/*
 * Moves a batch of cloud drive entries into a target folder. It posts a JSON list of the items,
 * together with the destination folder's drivewsid, to the host's moveItems endpoint and
 * deserializes the reply. The request is authenticated either by a cookie container or by a raw
 * Cookie header. Every failure path ends in a null return instead of an exception, so callers
 * check the result for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AnyTrans_for_Cloud.iCloud.Model;
using ToolHelper.SysLog;
using System.Net;
using System.IO;
using ToolHelper.Serializa;
using AnyTrans_for_Cloud.Model.CloudDetail;

namespace AnyTrans_for_Cloud.iCloud.Operation
{
    public class iCloudMoveManager
    {
        /// <summary>
        /// Returns null when the status is not OK, the body is empty, or any exception occurs;
        /// otherwise returns the parsed response.
        /// </summary>
        public static iCloudRenameGetItemsData MoveFile(List<CloudDetailEntityModel> moveItems, CloudDetailEntityModel targetModel, string hostUrl, string clientId, string dsid, CookieContainer cookieContainer, string cookieStr = "")
        {
            iCloudRenameGetItemsData returnData = null;
            string resultStr = "";
            try
            {
                List<moveItemModel> itemList = new List<moveItemModel>();
                foreach (CloudDetailEntityModel d in moveItems)
                {
                    moveItemModel item = new moveItemModel();
                    item.etag = d.Etag;
                    item.drivewsid = d.Drivewsid;
                    // The per-item clientId is filled with the item's drivewsid, not with the
                    // clientId parameter, which is used only in the query string.
                    item.clientId = d.Drivewsid;
                    itemList.Add(item);
                }

                iCloudMovePostData postData = new iCloudMovePostData();
                postData.destinationDrivewsId = targetModel.Drivewsid;
                postData.items = itemList;
                StringBuilder sb = new StringBuilder();
                sb.Append(SerializerHelper.SerializerObject(postData));
                string userAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/40.0.2214.93 Safari/537.36";
                string json = sb.ToString();
                StringBuilder httpsb = new StringBuilder();
                httpsb.Append(hostUrl);
                // clientId and dsid are inserted into the query string without URL escaping.
                httpsb.Append($"/moveItems?clientBuildNumber=18BProject92&clientMasteringNumber=18B55&clientId={clientId}&dsid={dsid}");
                HttpWebRequest request = WebRequest.Create(httpsb.ToString()) as HttpWebRequest;
                request.Accept = "*/*";
                request.ContentType = "text/plain";
                request.Method = "Post";
                request.UserAgent = userAgent;
                request.ContentLength = json.Length;
                request.Headers.Add("Origin", "https://www.icloud.com");
                // cookieStr is used only when no container is given. With the default value this
                // sends an empty Cookie header.
                if (cookieContainer == null)
                {
                    request.Headers.Add("Cookie", cookieStr);
                }
                else
                {
                    request.CookieContainer = cookieContainer;
                }
                // Disposing the writer closes the request stream, which must happen before
                // GetResponse is called.
                using (StreamWriter sw = new StreamWriter(request.GetRequestStream()))
                {
                    sw.Write(json);
                }
                try
                {
                    HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse();
                    if (webResponse.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream dataStream = webResponse.GetResponseStream())
                        {
                            using (StreamReader sReader = new StreamReader(dataStream, Encoding.UTF8))
                            {
                                resultStr = sReader.ReadToEnd();
                            }
                        }

                        // An empty body leaves returnData null.
                        if (!string.IsNullOrEmpty(resultStr))
                        {
                            returnData = SerializerHelper.DeserializeObject<iCloudRenameGetItemsData>(resultStr);
                        }

                        
                    }
                    
                }
                catch (WebException webex)
                {
                    HttpWebResponse errorResponse = webex.Response as HttpWebResponse;
                    // A 401 response is neither read nor logged, so an expired session simply
                    // produces a null result.
                    if (errorResponse.StatusCode != HttpStatusCode.Unauthorized)
                    {
                        using (Stream dataStream = errorResponse.GetResponseStream())
                        {
                            using (StreamReader sReader = new StreamReader(dataStream, Encoding.UTF8))
                            {
                                // The error body is read into resultStr, but only the status code
                                // is logged, and returnData stays null.
                                resultStr = sReader.ReadToEnd();
                            }
                        }
                        LogMessager.WriteInfo(string.Format("MoveFiles method check result:{0};", errorResponse.StatusCode.ToString()));
                        
                    }

                }
                catch (Exception) { }
            }
            catch (Exception ex)
            {
                // Exceptions from building or sending the request, and any thrown inside the
                // WebException handler, end up here and log only their message.
                LogMessager.WriteInfo("Move iclouddrive exception:" + ex.Message);

            }
            return returnData;
        }
    }
}
