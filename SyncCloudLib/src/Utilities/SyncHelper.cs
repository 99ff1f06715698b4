/*
 * Wraps one shared cloud sync client in a process-wide singleton that submits, lists, edits,
 * retries and deletes sync tasks over HTTP, and turns JSON response bodies into task models. The
 * request methods await the client and mostly parse the body only on an OK status. They log
 * "Sync-N" lines and catch exceptions instead of throwing, so callers see null, false or an empty
 * model on failure. The list methods follow next_page_url by awaiting themselves again and hand
 * each page to subscribers through an event or a callback. Progress data flows through a static
 * ProcessClient that ConnectProgressTask creates and starts; its raw strings are parsed and raised
 * as SyncProgressEvent until CloseProgressTaskConnection cancels it.
 */
using SyncCloudLib.CloudSync;
using SyncCloudLib.CloudSync.Model;
using SyncCloudLib.CloudSync.Model.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace SyncCloudLib.Utilities
{
    /// <summary>
    /// The connection, client and connected flag are static while the events are instance members,
    /// so any second instance built with the public default constructor would share the connection
    /// but not the subscribers; GetInstance hands out the single shared one.
    /// </summary>
    public class SyncHelper
    {
        /// <summary>
        /// Guards only the creation check in GetInstance; the other static fields are read and
        /// written without this lock.
        /// </summary>
        static object lockObj = new object();
        private static SyncHelper syncHelper = null;
        /// <summary>
        /// Null until ConnectProgressTask first creates it. GetSyncingTask also uses it, when set,
        /// to send the id of each running task.
        /// </summary>
        private static ProcessClient processClient = null;

        /// <summary>
        /// One client instance serves every request method, so all calls go through the same
        /// object.
        /// </summary>
        private static CloudSyncClient _cloudSyncClient = new CloudSyncClient();

        /// <summary>
        /// True only after Start succeeded on the current processClient. It is reset whenever the
        /// client is replaced or closed, so the next ConnectProgressTask calls Start again.
        /// </summary>
        private static bool isConnected = false; 

        #region Public methods and properties
        /// <summary>
        ///get instance method
        /// </summary>
        /// <returns></returns>
        public static SyncHelper GetInstance()
        {
            // The null check runs inside the lock so that two threads calling for the first time
            // cannot each build an instance and hand out different ones.
            lock (lockObj)
            {
                if (syncHelper == null)
                {
                    syncHelper = new SyncHelper();
                }
            }
            return syncHelper;
        }
        /// <summary>
        /// commit a synchronization task
        /// </summary>
        /// <param name="resquestModel"></param>
        public async Task<object> CommitSyncTask(string requestUrl, string userToken, SyncResquestModel resquestModel, string language)
        {
            // Typed object because it ends up as a CloudTaskItemModel on OK with a body, a
            // SubmitTaskErrorMode on status 422, or null for any other outcome.
            object syncRunningList = null;
            HttpResponseModel syncRepsoneData=null;
            try
            {
                LogMessager.WriteInfo("Sync-1:commit a synchronization task.");
                syncRepsoneData = await _cloudSyncClient.DeliverySyncTask(requestUrl, resquestModel, userToken,language);
                if (syncRepsoneData?.code == System.Net.HttpStatusCode.OK)
                {
                    if (syncRepsoneData?.body != null)
                    {
                        syncRunningList = SerializerHelper.DeserializeObject<CloudTaskItemModel>(syncRepsoneData.body);
                    }
                }
                else
                {
                    // A 422 reply is parsed as the error model, so the caller receives the
                    // server's error details instead of null; every other non-OK status leaves the
                    // result null.
                    if ((int)syncRepsoneData.code == 422)
                    {
                        syncRunningList= SerializerHelper.DeserializeObject<SubmitTaskErrorMode>(syncRepsoneData.body);
                    }
                }
                LogMessager.WriteInfo(string.Format("Sync-1:Result:{0}.", syncRepsoneData?.code));
            }
            catch (System.Net.WebException we)
            {
                // The result is assigned only after the awaited call returns, so a network failure
                // returns null.
                LogMessager.WriteInfo("Sync-1:error message:" + we.Message);
                GoogleTracing.TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(GoogleTracing.ExceptionLevel.Medium, "Method Name: SyncCloudLib.Utilities.CommitSyncTask(); WebException:" + we.Message);
            }
            catch (Exception ex)
            {
                syncRunningList = null;
                LogMessager.WriteInfo(string.Format("Sync-1:Deserialize error:{0}", ex.Message));
                LogMessager.WriteInfo(string.Format("Sync-1:Deserialize character string:{0}", syncRepsoneData?.body));
                GoogleTracing.TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(GoogleTracing.ExceptionLevel.Medium, "Method Name: SyncCloudLib.Utilities.CommitSyncTask(); Exception:" + ex.Message);
            }

            return syncRunningList;
        }
        /// <summary>
        /// Get the data in the cloud task list.
        /// </summary>
        /// <param name="token">request token</param>
        /// <returns></returns>
        public async Task<List<CloudTaskModel>> GetSyncWaittingTaskList(string requestUri,string token,string language)
        {
            // Stays null when a page has no items, so both the event and the caller receive null
            // rather than an empty list.
            List<CloudTaskModel> resultList = null;
            HttpResponseModel getData = null;
            try
            {
                SyncWaittingModel nextSyncWaittingTasks = null;
                getData = await _cloudSyncClient.GetCloudSyncWaittingOrCompletedList(requestUri, token, language);
                if (getData?.code == System.Net.HttpStatusCode.OK)
                {
                    if (getData?.body != null)
                    {
                        nextSyncWaittingTasks = SerializerHelper.DeserializeObject<SyncWaittingModel>(getData.body);
                        // Items are collected only when the parsed model and its data are non-null
                        // and non-empty.
                        if (nextSyncWaittingTasks != null && nextSyncWaittingTasks.data != null && nextSyncWaittingTasks.data.Count > 0)
                        {
                            resultList = new List<CloudTaskModel>();
                            CloudTaskModel cloudTask = null;
                            // Each item is wrapped in a CloudTaskModel: id and created_at are
                            // copied onto the wrapper and the whole item is kept as task.
                            foreach (var p in nextSyncWaittingTasks.data)
                            {
                                cloudTask = new CloudTaskModel();
                                cloudTask.created_at = p.created_at;
                                cloudTask.id = p.id;
                                cloudTask.task = p;
                                resultList.Add(cloudTask);
                            }

                        }
                        // Raised once per page, before the next page is requested, so subscribers
                        // see pages in server order. An empty page raises the event with null.
                        OnSyncLoadWaittingTaskEvent(resultList);
                        if (!string.IsNullOrEmpty(nextSyncWaittingTasks?.next_page_url))
                        {
                            // The recursive call's return value is not used. With three pages the
                            // event fires three times, while the outer call returns only the first
                            // page's list. Later pages reach code only through
                            // SyncLoadWaittingTaskEvent.
                            await GetSyncWaittingTaskList(nextSyncWaittingTasks?.next_page_url, token, language);
                        }
                    }
                }
                // The count logged is this page's items only, not a running total across pages.
                LogMessager.WriteInfo(string.Format("Sync-2:Result:{0},Count:{1}.", getData?.code, resultList?.Count));
            }
            catch (System.Net.WebException we)
            {
                LogMessager.WriteInfo("Sync-2:error message:" + we.Message);
                GoogleTracing.TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(GoogleTracing.ExceptionLevel.Medium, "Method Name: SyncCloudLib.Utilities.GetSyncWaittingTaskList(); WebException:" + we.Message);
              }
            catch (Exception ex)
            {
                // Any parse or processing failure returns null; a page already raised through the
                // event stays delivered.
                resultList = null;
                LogMessager.WriteInfo(string.Format("Sync-2:Deserialize error:{0}", ex.Message));
                LogMessager.WriteInfo(string.Format("Sync-2:Deserialize character string:{0}", getData?.body));
                GoogleTracing.TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(GoogleTracing.ExceptionLevel.Medium, "Method Name: SyncCloudLib.Utilities.GetSyncWaittingTaskList(); Exception:" + ex.Message);
            }

            return resultList;
        }
        /// <summary>
        /// get the data in the ongoing synchronization task list
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <param name="userToken"></param>
        /// <returns></returns>
        public async Task GetSyncingTask(string requestUrl, string userToken, Action<List<CloudTaskModel>, bool?> getDataAction)
        {

            // The callback's bool? means: null for a page with more to follow, true for the last
            // page, false for a failure caught below. A non-OK status invokes no callback at all.
            HttpResponseModel getDataResult = null;
            try
            {
                LogMessager.WriteInfo("Sync-3:getting the ongoing synchronization task.");
                getDataResult = await _cloudSyncClient.GetCloudSyncRunningList(requestUrl, userToken);
                // The body is parsed without the null check the other list methods use.
                if (getDataResult.code == System.Net.HttpStatusCode.OK)
                {
                    var syncContents = SerializerHelper.DeserializeObject<CloudTaskSyningModel>(getDataResult.body);
                    if (syncContents != null)
                    {
                        // A non-empty next_page_url marks the page as not final, so the callback
                        // gets null rather than true.
                        if(!string.IsNullOrEmpty(syncContents.next_page_url))
                        {
                            getDataAction?.Invoke(syncContents.data, null);
                        }
                        else
                        {
                            getDataAction?.Invoke(syncContents.data, true);
                        }
                        // Ids are sent only after the callback has seen the page. With no progress
                        // connection yet, the null-conditional call sends nothing.
                        foreach (var p in syncContents.data)
                        {
                            processClient?.SendRequest(p.id);
                        }
                    }
                    if (!string.IsNullOrEmpty(syncContents.next_page_url))
                    {
                        // Each following page repeats the callback and the id sends, so the last
                        // page's callback is the only one that carries true.
                        await GetSyncingTask(syncContents.next_page_url, userToken, getDataAction);
                    }
                }
                LogMessager.WriteInfo("Sync-3:Result: " + getDataResult?.code);
            }
            catch (System.Net.WebException we)
            {
                // Failure in any page reports (null, false) to the callback. Pages already
                // delivered stay with the caller.
                getDataAction?.Invoke(null, false);
                LogMessager.WriteInfo("Sync-3:error message:" + we.Message);
                GoogleTracing.TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(GoogleTracing.ExceptionLevel.Medium, "Method Name: SyncCloudLib.Utilities.GetSyncingTask(); WebException:" + we.Message);
            }
            catch (Exception ex)
            {
                getDataAction?.Invoke(null, false);
                LogMessager.WriteInfo(string.Format("Sync-3:Deserialize error:{0}", ex.Message));
                LogMessager.WriteInfo(string.Format("Sync-3:Deserialize character string:{0}", getDataResult?.body));
                GoogleTracing.TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(GoogleTracing.ExceptionLevel.Medium, "Method Name: SyncCloudLib.Utilities.GetSyncingTask(); Exception:" + ex.Message);
            }

        }
        /// <summary>
        /// get the data in the cloud completed list
        /// </summary>
        /// <param name="requestUri"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<List<CloudTaskModel>> GetSyncCompleteTaskList(string requestUri, string token, string language)
        {
            // Holds the parsed page whose data list is both raised and returned. The return value
            // covers only the page requested by the outermost call.
            CloudTaskSyningModel receiveData = null;
            HttpResponseModel getData = null;
            try
            {
                LogMessager.WriteInfo("Sync-4:getting the completed synchronization task.");
                getData = await _cloudSyncClient.GetCloudSyncWaittingOrCompletedList(requestUri, token, language);
                if (getData?.code == System.Net.HttpStatusCode.OK)
                {
                    if (getData?.body != null)
                    {
                        receiveData = SerializerHelper.DeserializeObject<CloudTaskSyningModel>(getData.body);
                        // Raised once per page with that page's data, which may be null when the
                        // parsed body has no list.
                        OnSyncLoadCompletedEvent(receiveData?.data);
                        if (!string.IsNullOrEmpty(receiveData.next_page_url))
                        {
                            // Later pages reach subscribers through the event only; this call's
                            // result is discarded, as in GetSyncWaittingTaskList.
                            await GetSyncCompleteTaskList(receiveData.next_page_url, token, language);
                        }
                    }
                }
                LogMessager.WriteInfo(string.Format("Sync-4:Result:{0},Count:{1}.", getData?.code, receiveData?.data?.Count));
            }
            catch (System.Net.WebException we)
            {
                // On either failure path subscribers get a null list, which lets them tell failure
                // apart from a page that was delivered.
                OnSyncLoadCompletedEvent(null);
                LogMessager.WriteInfo("Sync-4:error message:" + we.Message);
                GoogleTracing.TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(GoogleTracing.ExceptionLevel.Medium, "Method Name: SyncCloudLib.Utilities.GetSyncCompleteTaskList(); Exception:" + we.Message);
            }
            catch (Exception ex)
            {
                receiveData = null;
                OnSyncLoadCompletedEvent(null);
                LogMessager.WriteInfo(string.Format("Sync-4:Deserialize error:{0}", ex.Message));
                LogMessager.WriteInfo(string.Format("Sync-4:Deserialize character string:{0}", getData?.body));
                GoogleTracing.TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(GoogleTracing.ExceptionLevel.Medium, "Method Name: SyncCloudLib.Utilities.GetSyncCompleteTaskList(); Exception:" + ex.Message);
            }

            // Null when the body was missing, the status was not OK, or an exception was caught.
            return receiveData?.data;
        }
        /// <summary>
        /// delete planned synchronization tasks
        /// </summary>
        /// <param name="requestUri"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<CloudTaskItemModel> DeleteSyncWaittingTask(string requestUri, string token)
        {
            CloudTaskItemModel cancelReceive = null;
            HttpResponseModel getData = null;
            try
            {
                LogMessager.WriteInfo("Sync-5:deleting planned synchronization tasks.");
                // Uses the same client call as DeleteSyncCompleteTask, with an empty string as the
                // language argument; the URL decides what is removed.
                getData = await _cloudSyncClient.DeleteSyncCompletedList(requestUri, token, "");
                if (getData?.code == System.Net.HttpStatusCode.OK)
                {
                    if (getData?.body != null)
                    {
                        cancelReceive = SerializerHelper.DeserializeObject<CloudTaskItemModel>(getData.body);
                    }
                }
                // The logged id is null when the status was not OK or the body was empty.
                LogMessager.WriteInfo(string.Format("Sync-5:Result:{0},id:{1}.", getData?.code, cancelReceive?.id));
            }
            catch (System.Net.WebException we)
            {
                LogMessager.WriteInfo("Sync-5:error message:" + we.Message);
                GoogleTracing.TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(GoogleTracing.ExceptionLevel.Medium, "Method Name: SyncCloudLib.Utilities.DeleteSyncWaittingTask(); WebException:" + we.Message);
            }
            catch (Exception ex)
            {
                cancelReceive = null;
                LogMessager.WriteInfo(string.Format("Sync-5:Deserialize error:{0}", ex.Message));
                LogMessager.WriteInfo(string.Format("Sync-5:Deserialize character string:{0}", getData?.body));
                GoogleTracing.TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(GoogleTracing.ExceptionLevel.Medium, "Method Name: SyncCloudLib.Utilities.DeleteSyncWaittingTask(); Exception:" + ex.Message);
            }
            return cancelReceive;
        }
        /// <summary>
        /// Delete the tasks that are synchronizing.
        /// </summary>
        /// <param name="requestUri"></param>
        /// <param name="taskId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<CloudTaskModel> DeleteSyncingTask(string requestUri, string taskId, string token)
        {
            CloudTaskModel cancelReceive = null;
            HttpResponseModel getData = null;
            try
            {
                LogMessager.WriteInfo("Sync-6:delete the tasks that are synchronizing.");
                // A fixed language value is sent here instead of one supplied by the caller,
                // unlike the list and submit methods.
                string language= "zh-CN,zh;q=0.9";
                getData = await _cloudSyncClient.CancelSyncTask(requestUri, taskId, token, language);
                // Needs both an OK status and a body before parsing.
                if (getData?.code == System.Net.HttpStatusCode.OK && getData?.body != null)
                {
                    cancelReceive = SerializerHelper.DeserializeObject<CloudTaskModel>(getData.body);
                }
                else
                {
                    // A non-OK status or empty body yields an empty model rather than null. From
                    // this method, a null result therefore means an exception was caught.
                    cancelReceive = new CloudTaskModel();
				}
                LogMessager.WriteInfo(string.Format("Sync-6:Result:{0},id:{1}.", getData?.code, cancelReceive?.id));
            }
            catch (System.Net.WebException we)
            {
                LogMessager.WriteInfo("Sync-6:error message:" + we.Message);
                GoogleTracing.TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(GoogleTracing.ExceptionLevel.Medium, "Method Name: SyncCloudLib.Utilities.DeleteSyncingTask(); WebException:" + we.Message);
            }
            catch (Exception ex)
            {
                cancelReceive = null;
                LogMessager.WriteInfo(string.Format("Sync-6:Deserialize error:{0}", ex.Message));
                LogMessager.WriteInfo(string.Format("Sync-6:Deserialize character string:{0}", getData?.body));
                GoogleTracing.TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(GoogleTracing.ExceptionLevel.Medium, "Method Name: SyncCloudLib.Utilities.DeleteSyncingTask(); Exception:" + ex.Message);
            }
            return cancelReceive;
        }
        /// <summary>
        /// Delete the completed cloud synchronization task.
        /// </summary>
        /// <param name="requestUri"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<bool> DeleteSyncCompleteTask(string requestUri, string token)
        {
            // Stays false for a null response, a non-OK status, or any exception; only an OK
            // status sets it.
            bool result = false;
            try
            {
                LogMessager.WriteInfo("Sync-7:delete the completed synchronization task.");
                // The response body is ignored; only the status code decides the result.
                var getData = await _cloudSyncClient.DeleteSyncCompletedList(requestUri, token, "");
                if (getData != null && getData.code == System.Net.HttpStatusCode.OK)
                {
                    result = true;
                }
                LogMessager.WriteInfo(string.Format("Sync-7:Result:{0}.", getData?.code));
            }
            catch (System.Net.WebException we)
            {
                LogMessager.WriteInfo("Sync-7:error message:" + we.Message);
                GoogleTracing.TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(GoogleTracing.ExceptionLevel.Medium, "Method Name: SyncCloudLib.Utilities.DeleteSyncCompleteTask(); WebException:" + we.Message);
            }
            catch (System.Exception ex)
            {
                // Unlike the other methods, a general exception here is reported to analytics but
                // not written to the log.
                GoogleTracing.TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(GoogleTracing.ExceptionLevel.Medium, "Method Name: SyncCloudLib.Utilities.DeleteSyncCompleteTask(); Exception:" + ex.Message);
            }
            return result;
        }
        /// <summary>
        /// sync tasks in the edit plan
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <param name="resquestModel"></param>
        /// <param name="userToken"></param>
        /// <returns></returns>
        public async Task<CloudTaskItemModel> EditSyncTaks(string requestUrl, SyncResquestModel resquestModel, string userToken)
        {
            CloudTaskItemModel receiveData = null;
            HttpResponseModel getData = null;
            try
            {
                LogMessager.WriteInfo("Sync-8:sync tasks in the edit plan.");
                getData = await _cloudSyncClient.EditSyncTask(requestUrl, resquestModel, userToken);
                // Parsing happens only on OK with a body, so any other status returns null without
                // an exception.
                if (getData?.code == System.Net.HttpStatusCode.OK)
                {
                    if (getData?.body != null)
                    {
                        receiveData = SerializerHelper.DeserializeObject<CloudTaskItemModel>(getData.body);
                    }
                }
                LogMessager.WriteInfo(string.Format("Sync-8:Result:{0},id:{1}.", getData?.code, receiveData?.id));
            }
            catch (System.Net.WebException we)
            {
                // This log line carries the Sync-7 label, while the rest of this method logs as
                // Sync-8.
                LogMessager.WriteInfo("Sync-7:error message:" + we.Message);
                GoogleTracing.TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(GoogleTracing.ExceptionLevel.Medium, "Method Name: SyncCloudLib.Utilities.EditSyncTaks(); WebException:" + we.Message);
            }
            catch (Exception ex)
            {
                receiveData = null;
                LogMessager.WriteInfo(string.Format("Sync-8:Deserialize error:{0}", ex.Message));
                LogMessager.WriteInfo(string.Format("Sync-8:Deserialize character string:{0}", getData?.body));
                GoogleTracing.TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(GoogleTracing.ExceptionLevel.Medium, "Method Name: SyncCloudLib.Utilities.EditSyncTaks(); Exception:" + ex.Message);
            }
            return receiveData;
        }
        /// <summary>
        /// Retry the synchronization task
        /// </summary>
        /// <param name="requestUri"></param>
        /// <param name="teskId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<CloudTaskModel> RetrySyncTask(string requestUri, string teskId, string token)
        {
            CloudTaskModel receiveData = null;
            HttpResponseModel getData = null;
            try
            {
                // This method logs under the Sync-8 and Sync-7 labels also used by EditSyncTaks,
                // so search both when tracing a retry in the log. It writes no result line.
                LogMessager.WriteInfo("Sync-8:sync tasks in the edit plan.");
                getData = await _cloudSyncClient.RetrySyncTask(requestUri, teskId, token);
                if (getData?.code == System.Net.HttpStatusCode.OK)
                {
                    if (getData?.body != null)
                    {
                        receiveData = SerializerHelper.DeserializeObject<CloudTaskModel>(getData.body);
                    }
                }
            }
            catch (System.Net.WebException we)
            {
                LogMessager.WriteInfo("Sync-7:error message:" + we.Message);
                GoogleTracing.TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(GoogleTracing.ExceptionLevel.Medium, "Method Name: SyncCloudLib.Utilities.RetrySyncTask(); WebException:" + we.Message);
            }
            catch (Exception ex)
            {
                receiveData = null;
                LogMessager.WriteInfo(string.Format("Sync-8:Deserialize error:{0}", ex.Message));
                LogMessager.WriteInfo(string.Format("Sync-8:Deserialize character string:{0}", getData?.body));
                GoogleTracing.TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(GoogleTracing.ExceptionLevel.Medium, "Method Name: SyncCloudLib.Utilities.RetrySyncTask(); Exception:" + ex.Message);
            }
            return receiveData;
        }
        /// <summary>
        /// connect to the progress server
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <param name="isReCreate"></param>
        /// <param name="getProgressAction"></param>
        /// <returns></returns>
        public bool ConnectProgressTask(string requestUrl, bool isReCreate, SyncProgressHaldle getProgressAction)
        {
            // Stays true unless arguments are missing or Start fails; only a true result
            // subscribes the handler.
            bool flag = true;
            // Both a URL and a handler are required; otherwise nothing is created or started and
            // false is returned.
            if (!string.IsNullOrEmpty(requestUrl) && getProgressAction != null)
            {
                // A new client is built when none exists or the caller asks to recreate. The old
                // one is cancelled first, and the flag is cleared so Start runs on the new one.
                if (processClient == null | isReCreate)
                {
                    processClient?.CancelProgressTask();
                    processClient = new ProcessClient(requestUrl, OnSyncPropgressEvent);
                    isConnected = false;
                }

                // Start is skipped when already connected. A repeat call with isReCreate false and
                // a live connection returns true without contacting the server.
                if (!isConnected && !processClient.Start())
                {
                    flag = false;
                }
                else
                {
                    isConnected = true;
                }
            }
            else
            {
                flag = false;
            }
            // The handler is added on every successful call. Calling twice with the same handler
            // subscribes it twice, and it receives each model twice until removed twice.
            if (flag && getProgressAction != null)
            {
                SyncProgressEvent += getProgressAction;
            }
            LogMessager.WriteInfo("Sync-9:connect to the progress server,result:" + flag.ToString());
            return flag;
        }


        /// <summary>
        /// Forwards the cached-task progress request to the progress client; does nothing before
        /// ConnectProgressTask has created one.
        /// </summary>
        public void SendCachesTaskRequestProgress()
        {
            if(processClient!=null)
            processClient.SendCacheTaskRequestProgress();
        }


        /// <summary>
        /// handle progress data received from the progress server
        /// </summary>
        /// <param name="getData"></param>
        private void OnSyncPropgressEvent(string getData)
        {
            SyncProgressModel model = null;
            try
            {
                model = SerializerHelper.DeserializeObject<SyncProgressModel>(getData);
            }
            catch (Exception ex)
            {
                // A parse failure becomes a model with id "error" and the exception text as
                // message, so subscribers get a model either way and must check the id.
                model = new SyncProgressModel();
                model.id = "error";
                model.message = ex.Message;
            }
            OnSyncProgressEvent(model);
        }
        /// <summary>
        /// cancel the progress server connection
        /// </summary>
        public void CloseProgressTaskConnection(SyncProgressHaldle syncProgress)
        {
            // Cancels but keeps the client instance. A later ConnectProgressTask with isReCreate
            // false reuses it and calls Start again, because the flag is now false.
            processClient?.CancelProgressTask();
            isConnected = false;
            // Removes one subscription of this handler; other subscribers stay attached to the
            // event.
            SyncProgressEvent -= syncProgress;
        }

        #endregion

        /// <summary>
        /// Signature for the per-page waiting-list event; the list argument is null for an empty
        /// page.
        /// </summary>
        public delegate void SyncLoadWaittingTaskHandel(List<CloudTaskModel> task);
        public event SyncLoadWaittingTaskHandel SyncLoadWaittingTaskEvent;
        /// <summary>
        /// Raising is skipped when nobody has subscribed, so pages loaded before subscription are
        /// not replayed.
        /// </summary>
        private void OnSyncLoadWaittingTaskEvent(List<CloudTaskModel> task)
        {
            if (SyncLoadWaittingTaskEvent != null)
            {
                SyncLoadWaittingTaskEvent(task);
            }
        }

        /// <summary>
        /// Signature for the per-page completed-list event; a null list marks either a failure or a
        /// page without data.
        /// </summary>
        public delegate void SyncLoadCompletedHandel(List<CloudTaskModel> task);
        public event SyncLoadCompletedHandel SyncLoadCompletedEvent;
        /// <summary>
        /// With no subscribers, completed pages are dropped, and only the outer call's return value
        /// remains.
        /// </summary>
        private void OnSyncLoadCompletedEvent(List<CloudTaskModel> task)
        {
            if (SyncLoadCompletedEvent != null)
            {
                SyncLoadCompletedEvent(task);
            }
        }





        /// <summary>
        /// Handler type that callers pass to ConnectProgressTask and CloseProgressTaskConnection to
        /// add and remove themselves.
        /// </summary>
        public delegate void SyncProgressHaldle(SyncProgressModel model);
        public event SyncProgressHaldle SyncProgressEvent;
        /// <summary>
        /// synchronize the progress event
        /// </summary>
        private void OnSyncProgressEvent(SyncProgressModel model)
        {
            // Runs on whatever thread ProcessClient uses to deliver data, since no dispatching
            // happens here.
            if (SyncProgressEvent != null)
            {
                SyncProgressEvent(model);
            }
        }
    }
}
