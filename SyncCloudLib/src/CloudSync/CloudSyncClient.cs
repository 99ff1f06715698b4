/*
 * Wraps the cloud sync service's HTTP task API: submitting, editing, cancelling and retrying sync
 * tasks, listing running, waiting or completed tasks, and deleting completed ones. Each method
 * creates its own HttpClient, sets the Client, Accept and Bearer Authorization headers (and
 * Accept-Language where a language is passed), sends one request, and disposes the client in a
 * finally block. The result is an HttpResponseModel with the status code and the raw body; callers
 * parse the body into the Model classes. Exceptions are not rethrown: they are traced, and the
 * model comes back with code 0 and a null body unless a WebException carried a response.
 */
using SyncCloudLib.CloudSync.Model;
using SyncCloudLib.CloudSync.Model.Common;
using System;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using ToolHelper.Serializa;
using ToolHelper.SysLog;
using GoogleTracing;
using System.Collections.Generic;
using System.Net;

namespace SyncCloudLib.CloudSync
{
    /// <summary>
    /// Has no fields, so calls do not share state and one instance can serve any number of calls.
    /// </summary>
    public class CloudSyncClient
    {
        /// <summary>
        /// 提交同步任务
        /// </summary>
        public async Task<HttpResponseModel> DeliverySyncTask(string requestUri, SyncResquestModel syncResquestModel, string token,string language)
        {
            // A null request returns null rather than an empty model, so callers must check for
            // null as well as the status code.
            if (syncResquestModel == null)
                return null;

            // A null source list and an empty one both become a new empty list, so the serializer
            // always gets a list; the caller's object is changed in place.
            if (syncResquestModel.SourcePath == null || syncResquestModel.SourcePath.Count == 0)
                syncResquestModel.SourcePath = new List<SourceEntity>();

            // A null target path is sent as an empty string, again changing the caller's model.
            if (syncResquestModel.TargetPath == null)
                syncResquestModel.TargetPath = "";
            
            HttpResponseModel httpResponseModel = new HttpResponseModel();
            // A new client is made for this call only, so headers added to DefaultRequestHeaders
            // affect just this request before the client is disposed below.
            HttpClient httpClient = new HttpClient();
            try
            {
                string jsonStr = SerializerHelper.SerializerObject(syncResquestModel);
                httpClient.DefaultRequestHeaders.Add("Client", "Cloud Drive/1.0.0");
                httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
                httpClient.DefaultRequestHeaders.Add("Accept-Language", language);
                // The token is inserted unchanged after "Bearer "; for example, token abc gives
                // the header value "Bearer abc".
                httpClient.DefaultRequestHeaders.Add("Authorization", string.Format("Bearer {0}", token)); 
                HttpContent content = new StringContent(jsonStr, Encoding.UTF8, "application/json");

                // A non-success status such as 401 or 500 does not throw here, so callers must
                // inspect code themselves.
                HttpResponseMessage resMessage = await httpClient.PostAsync(requestUri, content);
                httpResponseModel.code = resMessage.StatusCode;
                // The body is read for every status, so error payloads reach the caller as well as
                // success data.
                httpResponseModel.body = (await resMessage.Content.ReadAsStringAsync()).ToString();
                return httpResponseModel;
            }
            catch (WebException ex)
            {
                // The status code is copied only when the exception carries a response; otherwise
                // code stays at its default of 0.
                if (ex.Response != null)
                {
                    System.Net.HttpWebResponse wr = ex.Response as HttpWebResponse;
                    httpResponseModel.code = wr.StatusCode;
                }
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.INFO, "Method Name: SyncCloudLib.CloudSync.CloudSyncClient.DeliverySyncTask(); WebException:" + ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a connection error or a timeout, is written to the
                // local log and traced, and execution continues to the return below.
                LogMessager.WriteInfo("Sync clinet commit task error:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.INFO, "Method Name: SyncCloudLib.CloudSync.CloudSyncClient.DeliverySyncTask(); Exception:" + ex.Message);
            }
            finally
            {
                // Runs on success, on failure and after the early return inside try, so the client
                // is always disposed.
                if (httpClient != null)
                {
                    httpClient.Dispose();
                    httpClient = null;
                }
            }
            // Reached only after an exception, so body is null and code is 0 or the status taken
            // from the WebException.
            return httpResponseModel;
        }

        /// <summary>
        /// 编辑任务
        /// </summary>
        public async Task<HttpResponseModel> EditSyncTask(string requestUri, SyncResquestModel syncResquestModel, string token)
        {
            // requestUri is a format string whose {0} receives the task id; for example,
            // ".../tasks/{0}" with id "42" becomes ".../tasks/42". syncResquestModel must not be
            // null, because this line runs before the try.
            requestUri = string.Format(requestUri, syncResquestModel.id);
            // Only editable settings go into the PATCH body; drive ids, paths and the id are not
            // sent because EditSyncTaskModel has no fields for them.
            EditSyncTaskModel editSyncTaskModel = new EditSyncTaskModel()
            {
                name = syncResquestModel.Name,
                type = syncResquestModel.SyncType,
                mode = syncResquestModel.SyncMode,
                scope = syncResquestModel.scope,
                conflict = syncResquestModel.Conflict,
                channel = syncResquestModel.Channel,
                notice = syncResquestModel.Notice
            };
            // Schedule fields are filled only when the channel is not "default", and a null
            // channel also counts as not default; for "default" both fields stay null.
            if (syncResquestModel.Channel != "default")
            {
                editSyncTaskModel.execute_time = syncResquestModel.FirstTime;
                editSyncTaskModel.frequency = syncResquestModel.frequency;
            }
            // Serialization happens before the try, so a failure here reaches the caller instead
            // of being logged.
            string jsonStr = SerializerHelper.SerializerObject(editSyncTaskModel);
            HttpResponseModel httpResponseModel = new HttpResponseModel();
            HttpClient httpClient = new HttpClient();
            try
            {
                httpClient.DefaultRequestHeaders.Add("Client", "Cloud Drive/1.0.0");
                httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
                // Unlike DeliverySyncTask, this method sends no Accept-Language header.
                httpClient.DefaultRequestHeaders.Add("Authorization", string.Format("Bearer {0}", token));

                // The request is built by hand with the PATCH verb and sent through SendAsync.
                var httpRequestMessage = new HttpRequestMessage(new HttpMethod("PATCH"), requestUri);
                httpRequestMessage.Content = new StringContent(jsonStr,Encoding.UTF8, "application/json");
                var response = await httpClient.SendAsync(httpRequestMessage);

                httpResponseModel.code = response.StatusCode;
                httpResponseModel.body = (await response.Content.ReadAsStringAsync());
                return httpResponseModel;
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    System.Net.HttpWebResponse wr = ex.Response as HttpWebResponse;
                    httpResponseModel.code = wr.StatusCode;
                }
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.INFO, "Method Name: SyncCloudLib.CloudSync.CloudSyncClient.EditSyncTask(); WebException:" + ex.Message);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Sync clinet edit task error:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.INFO, "Method Name: SyncCloudLib.CloudSync.CloudSyncClient.EditSyncTask(); Exception:" + ex.Message);
            }
            finally
            {
                if (httpClient != null)
                {
                    httpClient.Dispose();
                    httpClient = null;
                }
            }
            // Reached only after an exception, with body null and code 0 or the WebException's
            // status.
            return httpResponseModel;
        }

        /// <summary>
        /// 取消任务
        /// </summary>
        public async Task<HttpResponseModel> CancelSyncTask(string requestUri, string taskId, string token,string language)
        {
            // Uses the same {0} substitution as EditSyncTask, with taskId filling the placeholder.
            string _interface = string.Format(requestUri, taskId);
            // A PATCH with no body; only the URI identifies the task.
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage(new HttpMethod("PATCH"), _interface);
            HttpResponseModel httpResponseModel = new HttpResponseModel();
            HttpClient httpClient = new HttpClient();
            try
            {
                httpClient.DefaultRequestHeaders.Add("Client", "Cloud Drive/1.0.0");
                httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
                httpClient.DefaultRequestHeaders.Add("Accept-Language", language);
                httpClient.DefaultRequestHeaders.Add("Authorization", string.Format("Bearer {0}", token));

                HttpResponseMessage resMessage = await httpClient.SendAsync(httpRequestMessage);
                httpResponseModel.code = resMessage.StatusCode;
                httpResponseModel.body = (await resMessage.Content.ReadAsStringAsync()).ToString();
                return httpResponseModel;
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    System.Net.HttpWebResponse wr = ex.Response as HttpWebResponse;
                    httpResponseModel.code = wr.StatusCode;
                }
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.INFO, "Method Name: SyncCloudLib.CloudSync.CloudSyncClient.CancelSyncTask(); WebException:" + ex.Message);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Sync clinet delete task error:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.INFO, "Method Name: SyncCloudLib.CloudSync.CloudSyncClient.CancelSyncTask(); Exception:" + ex.Message);
            }
            finally
            {
                if (httpClient != null)
                {
                    httpClient.Dispose();
                    httpClient = null;
                }
            }
            return httpResponseModel;
        }

        //获取任务
        /// <summary>
        /// GetCloudSyncRunningList 同步任务历史
        /// </summary>
        public async Task<HttpResponseModel> GetCloudSyncRunningList(string requestUri, string token)
        {
            HttpClient httpClient = new HttpClient();
            HttpResponseModel httpResponseModel = new HttpResponseModel();
            try
            {
                httpClient.DefaultRequestHeaders.Add("Client", "Cloud Drive/1.0.0");
                httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
                httpClient.DefaultRequestHeaders.Add("Authorization", string.Format("Bearer {0}", token));

                // A plain GET; any paging or filter parameters must already be in requestUri. No
                // Accept-Language header is sent.
                HttpResponseMessage resMessage = await httpClient.GetAsync(requestUri);
                httpResponseModel.code = resMessage.StatusCode;
                httpResponseModel.body = (await resMessage.Content.ReadAsStringAsync()).ToString();
                return httpResponseModel;
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    System.Net.HttpWebResponse wr = ex.Response as HttpWebResponse;
                    httpResponseModel.code = wr.StatusCode;
                }
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.INFO, "Method Name: SyncCloudLib.CloudSync.CloudSyncClient.GetCloudSyncRunningList(); WebException:" + ex.Message);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Sync clinet get running task error:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.INFO, "Method Name: SyncCloudLib.CloudSync.CloudSyncClient.GetCloudSyncRunningList(); Exception:" + ex.Message);
            }
            finally
            {
                if (httpClient != null)
                {
                    httpClient.Dispose();
                    httpClient = null;
                }
            }
            return httpResponseModel;
        }

        /// <summary>
        /// GetCloudSyncWaittingOrCompletedList
        /// </summary>
        public async Task<HttpResponseModel> GetCloudSyncWaittingOrCompletedList(string requestUri, string token,string language)
        {
            // Delegates to HttpRequst, which adds Accept-Language only when language is not null
            // or empty.
            return await HttpRequst("GET", requestUri, token, language);
        }

        /// <summary>
        /// 删除同步完成列表
        /// </summary>
        public async Task<HttpResponseModel> DeleteSyncCompletedList(string requestUri, string token, string language = "")
        {
            // With the default empty language, no Accept-Language header is sent.
            return await HttpRequst("DELETE", requestUri, token,language);
        }

        /// <summary>
        /// httpMethod 请求Url
        /// </summary>
        public async Task<HttpResponseModel> HttpRequst(string httpMethod, string requestUri, string token, string language)
        {
            // The verb and request are built before the try, so an invalid method name or URI
            // throws to the caller instead of returning an empty model.
            HttpMethod method = new HttpMethod(httpMethod);
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage(method, requestUri);
            HttpResponseModel httpResponseModel = new HttpResponseModel(); ;
            HttpClient httpClient = new HttpClient();
            try
            {
                httpClient.DefaultRequestHeaders.Add("Client", "Cloud Drive/1.0.0");
                httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
                // A null or empty language skips the header rather than sending a blank value.
                if (!string.IsNullOrEmpty(language))
                {
                    httpClient.DefaultRequestHeaders.Add("Accept-Language", language);
                }
                httpClient.DefaultRequestHeaders.Add("Authorization", string.Format("Bearer {0}", token));

                HttpResponseMessage resMessage = await httpClient.SendAsync(httpRequestMessage);
                httpResponseModel.code = resMessage.StatusCode;
                httpResponseModel.body = (await resMessage.Content.ReadAsStringAsync()).ToString();
                return httpResponseModel;
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    System.Net.HttpWebResponse wr = ex.Response as HttpWebResponse;
                    httpResponseModel.code = wr.StatusCode;
                }
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.INFO, "Method Name: SyncCloudLib.CloudSync.CloudSyncClient.HttpRequst(); WebException:" + ex.Message);
            }
            catch (Exception ex)
            {
                // The HTTP method is included in the log text so that failures of the GET and
                // DELETE callers can be told apart.
                LogMessager.WriteInfo(string.Format("Sync clinet get response message error:{0},Method:{1}.", ex.Message, method));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.INFO, "Method Name: SyncCloudLib.CloudSync.CloudSyncClient.HttpRequst(); Exception:" + ex.Message);
            }
            finally
            {
                if (httpClient != null)
                {
                    httpClient.Dispose();
                    httpClient = null;
                }
            }
            return httpResponseModel;
        }

        /// <summary>
        /// Sends a PATCH with no body to the URI built from tsakId and returns the status and body
        /// in the same way as the other calls.
        /// </summary>
        public async Task<HttpResponseModel> RetrySyncTask(string requestUri, string tsakId, string token)
        {
            // The {0} in requestUri is replaced by tsakId, as in EditSyncTask.
            requestUri = string.Format(requestUri, tsakId);
            HttpResponseModel httpResponseModel = new HttpResponseModel(); ;
            HttpClient httpClient = new HttpClient();
            try
            {
                httpClient.DefaultRequestHeaders.Add("Client", "Cloud Drive/1.0.0");
                httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
                httpClient.DefaultRequestHeaders.Add("Authorization", string.Format("Bearer {0}", token));

                var httpRequestMessage = new HttpRequestMessage(new HttpMethod("PATCH"), requestUri);
                var response = await httpClient.SendAsync(httpRequestMessage);

                httpResponseModel.code = response.StatusCode;
                httpResponseModel.body = (await response.Content.ReadAsStringAsync());
                return httpResponseModel;
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    System.Net.HttpWebResponse wr = ex.Response as HttpWebResponse;
                    httpResponseModel.code = wr.StatusCode;
                }
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.INFO, "Method Name: SyncCloudLib.CloudSync.CloudSyncClient.RetrySyncTask(); WebException:" + ex.Message);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Sync clinet edit task error:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.INFO, "Method Name: SyncCloudLib.CloudSync.CloudSyncClient.RetrySyncTask(); Exception:" + ex.Message);
            }
            finally
            {
                if (httpClient != null)
                {
                    httpClient.Dispose();
                    httpClient = null;
                }
            }
            // Reached only after an exception, with body null and code 0 or the WebException's
            // status.
            return httpResponseModel;
        }
    }
}
