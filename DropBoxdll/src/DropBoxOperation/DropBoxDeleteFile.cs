/*
 * Removes Dropbox items in three ways: a single delete of one path, a batch delete that sends
 * every FileId of a list in one request, and a status check that polls the batch job until it
 * leaves the in-progress state. Each method reads the bearer token from its generic argument and
 * stops early when it is missing. The single and batch calls return the raw HttpResponse, while
 * the status check returns the final response body as a string.
 */
using CloudObject;
using DropBoxdll.DropboxPostData;
using DropBoxdll.DropboxUrl;
using DropBoxdll.DropBoxModel;
using HttpLib;
using System;
using System.Collections.Generic;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace DropBoxdll.DropBoxOperation
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to this assembly.
    /// </summary>
    class DropBoxDeleteFile
    {

        /// <summary>
        /// Delete folder implementation method
        /// </summary>
        /// <param name="t"></param>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        public HttpResponse DeleteFileOrFolder<T>(T t, string fileInfo)
        {
            string accessToken = t as string;
            if (string.IsNullOrEmpty(accessToken))
            {
                LogMessager.WriteInfo("Dropbox delete folder token is null.");
                return null;
            }
            // Only null is rejected here; an empty string is still sent as the path.
            if (fileInfo == null)
            {
                LogMessager.WriteInfo("Dropbox delete folder fileInfo is empty.");
                return null;
            }
            var file = fileInfo;
            DropboxUtilities utilities = new DropboxUtilities();
            var url = utilities.DeleteUrl();

            DropboxPD pd = new DropboxPD();
            var postData = pd.DeletePostData(file);
            HttpReqNetClient http = new HttpReqNetClient(url, "POST");
            http.ContentType("application/json");
            http.TimeOutSet(10000);
            http.AddHead("Authorization", string.Format("Bearer {0}", accessToken));
            return http.GetHttpResponse(postData);
        }

        /// <summary>
        /// Bulk delete
        /// </summary>
        /// <param name="t"></param>
        /// <param name="file_list"></param>
        /// <returns></returns>
        public HttpResponse DeleteList<T>(T t, List<FileInformation> file_list)
        {
            string accessToken = t as string;
            if (string.IsNullOrEmpty(accessToken))
            {
                LogMessager.WriteInfo("Dropbox delete folder token is null.");
                return null;
            }
            // Each FileInformation contributes its FileId as one entry path; the list must not be
            // null, and an empty list still sends a request with no entries.
            List<DeleteItems> list = new List<DeleteItems>();
            foreach (var q in file_list)
            {
                DeleteItems temp = new DeleteItems();
                temp.path = q.FileId;
                list.Add(temp);
            }
            var ss = new Deletelist();
            ss.entries = list;
            string delete_data = SerializerHelper.SerializerObject(ss);
            // The batch URL is written out here rather than taken from DropboxUtilities.
            var url = "https://api.dropboxapi.com/2/files/delete_batch";

            HttpReqNetClient http = new HttpReqNetClient(url, "POST");
            http.TimeOutSet(10000);
            http.AddHead(@"Authorization", @"Bearer " + accessToken);
            http.ContentType("application/json");
            return http.GetHttpResponse(delete_data);
        }

        /// <summary>
        /// Delete recovery status
        /// </summary>
        /// <param name="t"></param>
        /// <param name="async_job_id"></param>
        /// <returns></returns>
        public string DeletelistStatus<T>(T t, string async_job_id)
        {
            string accessToken = t as string;
            if (string.IsNullOrEmpty(accessToken))
            {
                LogMessager.WriteInfo("Dropbox delete folder token is null.");
                return "";
            }

            // The job id is serialized once, and the same body is sent on every poll.
            var id = new Dictionary<string, string>() { { "async_job_id", async_job_id } };
            string delete_data = SerializerHelper.SerializerObject(id);

            bool IsRepet = true;
            // Polls back to back: an OK response whose tag is "in_progress" repeats the request,
            // and any other tag returns that body. A non-OK response, a null response or an
            // exception ends the loop, so the method returns an empty string.
            while (IsRepet)
            {
                try
                {
                    var url = "https://api.dropboxapi.com/2/files/delete_batch/check";
                    HttpReqNetClient http = new HttpReqNetClient(url, "POST");
                    // The timeout here is 60000, against 10000 on the other calls in this file.
                    http.TimeOutSet(60000);
                    http.ContentType("application/json");
                    http.AddHead(@"Authorization", @"Bearer " + accessToken);
                    var res = http.GetHttpResponse(delete_data);
                    if (res != null)
                    {
                        if (res.ResponseCode == "OK")
                        {
                            var re = SerializerHelper.DeserializeObject<DeletelistResponse>(res.ResponseBody);
                            if (re.tag == "in_progress")
                            {
                                IsRepet = true;
                            }
                            else
                            {
                                return res.ResponseBody;
                            }
                        }
                        else
                        {
                            IsRepet = false;
                        }
                    }
                    else
                    {
                        IsRepet = false;
                    }
                }
                catch (Exception ex)
                {
                    // Only the stack trace is logged, and the exception is not rethrown, so
                    // callers see the empty-string result.
                    LogMessager.WriteInfo("dropbox ResourceId exception : " + ex.StackTrace);
                    IsRepet = false;
                }
            }
            return "";
        }
    }
}
