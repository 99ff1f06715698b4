/*
 * Uploads local files to OneDrive in two steps. First, GetUploadUrl posts to create an upload
 * session, and the uploadUrl from the returned JSON goes to UploadFileUtil. UploadFileUtil is
 * given callbacks that set each block's Content-Range header, relay progress through ProgressEvent
 * and judge each block's response. UpLoadFile handles a single file and reports it alone through
 * FinishedEvent. UpLoadFilelists handles one file of a batch, appends its outcome to the caller's
 * uploadList and raises FinishedEvent with the whole list only for the file flagged LastFile. Both
 * methods write results and errors straight into the FileInformation they are given.
 */
using System;
using CloudObject;
using HttpLib;
using System.Collections.Generic;
using System.Threading;
using OneDrive.OneDriveUrl;
using System.Threading.Tasks;
using OneDrive.OnedriveModel;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace OneDrive.OneDriveOperation
{
    /// <summary>
    /// Keeps no state besides its two events; each call builds its own UploadFileUtil and request
    /// objects, and results from different calls are told apart by the taskId passed along.
    /// </summary>
    public class OneDriveFileUpload
    {
        /// <summary>
        /// Arguments come straight from UploadFileUtil's progress callback: progress, total, speed
        /// and task id, in that order.
        /// </summary>
        public event Action<double, long, double, string> ProgressEvent;
        /// <summary>
        /// Arguments are task id, the fixed operation name "Upload", then either the single file
        /// (UpLoadFile, list null) or null plus the batch list (UpLoadFilelists).
        /// </summary>
        public event Action<string, string, FileInformation, List<FileInformation>> FinishedEvent;
        /// <summary>
        /// The token arrives as a generic T and is used only if it is a non-empty string, so a T
        /// that is not a string takes the token failure path. Returns true only when UploadFileUtil
        /// reports success. On success FinishedEvent is raised from inside the response callback,
        /// before the await returns.
        /// </summary>
        public async Task<bool> UpLoadFile<T>(T t, FileInformation source, string target, string taskId, CancellationToken ct)
        {
            var token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("Onedrive upload file : token is null");
                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";
                FinishedEvent?.Invoke(taskId, "Upload", source, null);
                return false;
            }

            // A null or empty target uploads into the drive root; the chosen parent is also
            // recorded on source.TargetAddr.
            var parentId = string.IsNullOrEmpty(target) ? "root" : target;
            source.TargetAddr = parentId;

            HttpResponse urlResponse = GetUploadUrl(parentId, source.FileName, token);
            if(urlResponse != null)
            {
                if(urlResponse.ResponseCode == "OK")
                {
                    string uploadUrl = null;
                    // The session response is read as a loose dictionary and only its uploadUrl
                    // entry is used; a missing entry ends the upload before any block is sent.
                    IDictionary<string, object> jsonParsed = SerializerHelper.DeserializeObject<Dictionary<string, object>>(urlResponse.ResponseBody);

                    if (jsonParsed != null && jsonParsed.ContainsKey("uploadUrl"))
                        uploadUrl = jsonParsed["uploadUrl"].ToString();
                    else
                    {
                        LogMessager.WriteInfo("Onedrive upload Url is empty");
                        source.LoadStatus = false;
                        source.ErrorCode = "uploadurl";
                        source.ErrorBody = "IsNullOrEmpty";
                        FinishedEvent?.Invoke(taskId, "Upload", source, null);
                        return false;
                    }

                    // Carries everything UploadFileUtil is given for this upload: local path, name
                    // and size, the session URL, PUT as the verb, the chunk size and the
                    // cancellation token ct.
                    var uploadEntity = new UploadEntity
                    {
                        FileSize = source.FileSize,
                        SourcePath = source.FilePath,
                        SourceName = source.FileName,
                        Method = "PUT",
                        TaskId = taskId,
                        ChunkSize = 3276800,
                        CancelToken = ct,
                        Url = uploadUrl
                    };

                    // Left empty here; the batch path adds SdkVersion and Cache-Control headers,
                    // this one adds none.
                    IDictionary<string, string> headDic = new Dictionary<string, string>();
                    var uploadEngine = new UploadFileUtil();
                    bool upLoadresult = false;
                    try
                    {
                        upLoadresult = await uploadEngine.UploadFile(
                        uploadEntity,
                        headDic,
                        (httpNetClient, uinfo, inParam) =>
                        {
                            // The range end is inclusive, hence the -1: a block at Offset 3276800
                            // with BlockSize 3276800 in a 10000000-byte file gives "bytes
                            // 3276800-6553599/10000000". Content-Length is taken from the actual
                            // block buffer inParam.
                            var httpHear = string.Format("bytes {0}-{1}/{2}", uinfo.Offset, uinfo.Offset + uinfo.BlockSize - 1, uinfo.FileSize);
                            httpNetClient.ContentLength(inParam.Length);
                            httpNetClient.AddHead("Content-Range", httpHear);
                        },
                        (progress, total, speed, taskid) =>
                        {
                            ProgressEvent?.Invoke(progress, total, speed, taskid);
                        },
                        0,
                        (response, proceed) =>
                        {
                            // A null response leaves proceed untouched. Accepted marks an
                            // intermediate block and sets Proceed true. Created or OK carry the
                            // finished item's JSON. Any other code sets Proceed false without
                            // reporting, which the check after the await then covers.
                            if (response != null)
                            {
                                if (response.ResponseCode == "Accepted")
                                {
                                    proceed.Proceed = true;
                                }
                                else if (response.ResponseCode == "Created" || response.ResponseCode == "OK")
                                {
                                    // The item returned by the service overwrites the local
                                    // values. FileName can therefore change if the service renamed
                                    // the file on a name clash, and FileId and ParentId become the
                                    // service's ids.
                                    var jobj = SerializerHelper.DeserializeObject<ValueItem>(response.ResponseBody);
                                    source.FileId = jobj.id;
                                    source.ParentId = jobj.parentReference.id;
                                    source.FileName = jobj.name;
                                    source.LastModifiedDateTime = jobj.lastModifiedDateTime;
                                    source.CreatedDateTime = jobj.createdDateTime;
                                    source.FileSize = jobj.size;
                                    source.IsFolder = false;
                                    source.LoadStatus = true;
                                    FinishedEvent?.Invoke(taskId, "Upload", source, null);
                                }
                                else
                                {
                                    proceed.Proceed = false;
                                }
                            }
                        });

                        // Reports failures the response callback did not report itself, such as a
                        // block answered with an unexpected status.
                        if (!upLoadresult)
                        {
                            source.LoadStatus = false;
                            source.ErrorCode = "uploadresult";
                            source.ErrorBody = "unknow";
                            FinishedEvent?.Invoke(taskId, "Upload", source, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("onedrive upload file error : " + ex.Message);
                        source.LoadStatus = false;
                        source.ErrorCode = "exception";
                        source.ErrorBody = ex.Message;
                        FinishedEvent?.Invoke(taskId, "Upload", source, null);
                    }
                    // Still false after an exception, since the awaited assignment never
                    // completed.
                    return upLoadresult;
                }
                else
                {
                    source.LoadStatus = false;
                    // A non-OK session response passes its status and body through as the error.
                    source.ErrorCode = urlResponse.ResponseCode;
                    source.ErrorBody = urlResponse.ResponseBody;
                    FinishedEvent?.Invoke(taskId, "Upload", source, null);
                    return false;
                }
            }
            else
            {
                // A null session response is reported with the same codes as a missing uploadUrl.
                source.LoadStatus = false;
                source.ErrorCode = "uploadurl";
                source.ErrorBody = "IsNullOrEmpty";
                FinishedEvent?.Invoke(taskId, "Upload", source, null);
                LogMessager.WriteInfo("Onedrive upload file get url error");
            }
            return false;
        }

        /// <summary>
        /// Uploads one file of a batch into source.ParentId; totalsize and loadsize are passed on
        /// to UploadFileUtil as Totalsize and loadsize. Each outcome is appended to uploadList,
        /// which the caller shares across the batch. FinishedEvent carries that list instead of a
        /// single file.
        /// </summary>
        public async Task<bool> UpLoadFilelists<T>(T t, FileInformation source, List<FileInformation> uploadList, long totalsize, long loadsize, string taskId, CancellationToken ct)
        {
            var token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";
                uploadList.Add(source);
                // Only the file flagged LastFile raises FinishedEvent; earlier files just append,
                // so the caller must flag the batch's final file or the list is never reported.
                if (source.LastFile)
                {
                    FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                }
                return false;
            }

            var uploadUrl = "";
            // Uses source.ParentId as given, with no fallback to root as in UpLoadFile.
            HttpResponse urlResponse = GetUploadUrl(source.ParentId, source.FileName, token);
            if (urlResponse != null)
            {
                if (urlResponse.ResponseCode == "OK")
                {
                    IDictionary<string, object> jsonParsed = SerializerHelper.DeserializeObject<Dictionary<string, object>>(urlResponse.ResponseBody);

                    // Without an uploadUrl entry, Url stays the empty string and the upload call
                    // is still made.
                    if (jsonParsed != null && jsonParsed.ContainsKey("uploadUrl"))
                        uploadUrl = jsonParsed["uploadUrl"].ToString();

                    var uploadEntity = new UploadEntity
                    {
                        FileSize = source.FileSize,
                        SourcePath = source.FilePath,
                        SourceName = source.FileName, 
                        Method = "PUT",
                        TaskId = taskId,
                        ChunkSize = 3276800, 
                        CancelToken = ct,
                        Url = uploadUrl,
                        Totalsize = totalsize
                    };

                    IDictionary<string, string> headDic = new Dictionary<string, string>();
                    // Sent by UploadFileUtil with the block requests; these match two of the
                    // headers GetUploadUrl sends.
                    headDic.Add("SdkVersion", "Graph-dotnet-1.6.2");
                    headDic.Add("Cache-Control", "no-store, no-cache");

                    var uploadEngine = new UploadFileUtil();
                    bool upLoadresult = false;
                    try
                    {
                        upLoadresult = await uploadEngine.UploadFilelist(
                        uploadEntity,
                        headDic,
                        loadsize,
                         (httpNetClient, uinfo, inParam) =>
                         {
                             var httpHear = string.Format("bytes {0}-{1}/{2}", uinfo.Offset, uinfo.Offset + uinfo.BlockSize - 1, uinfo.FileSize);
                             httpNetClient.ContentLength(inParam.Length);
                             httpNetClient.AddHead("Content-Range", httpHear);
                         },
                        (progress, total, speed, taskid) =>
                        {
                            ProgressEvent?.Invoke(progress, total, speed, taskid);
                        },
                        0,
                        (response, proceed) =>
                        {
                            if (response != null)
                            {
                                if (response.ResponseCode == "Accepted")
                                {
                                    proceed.Proceed = true;
                                }
                                else if (response.ResponseCode == "Created" || response.ResponseCode == "OK")
                                {
                                    var jobj = SerializerHelper.DeserializeObject<ValueItem>(response.ResponseBody);
                                    source.FileId = jobj.id;
                                    source.ParentId = jobj.parentReference.id;
                                    // Unlike UpLoadFile, this keeps the local FileName and stores
                                    // the parent's path from the response in FilePath.
                                    source.FilePath = jobj.parentReference.path;
                                    source.LastModifiedDateTime = jobj.lastModifiedDateTime;
                                    source.CreatedDateTime = jobj.createdDateTime;
                                    source.FileSize = jobj.size;
                                    source.IsFolder = false;
                                    source.LoadStatus = true;
                                    uploadList.Add(source);
                                    if (source.LastFile)
                                    {
                                        FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                                    }
                                }
                                else
                                {
                                    // A rejected block is recorded here with the service's status
                                    // and body, so the check after the await does not add source a
                                    // second time.
                                    source.LoadStatus = false;
                                    source.ErrorCode = response.ResponseCode;
                                    source.ErrorBody = response.ResponseBody;
                                    uploadList.Add(source);
                                    if (source.LastFile)
                                    {
                                        FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                                    }
                                    proceed.Proceed = false;
                                }
                            }
                        });

                        // Contains guards against a second entry when the response callback has
                        // already recorded this file.
                        if (!upLoadresult && !uploadList.Contains(source))
                        {
                            source.LoadStatus = false;
                            source.ErrorCode = "result";
                            source.ErrorBody = "Unknow";
                            uploadList.Add(source);
                            if (source.LastFile)
                            {
                                FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Onedrive upload file in folder get url error : " + ex.Message);
                        source.LoadStatus = false;
                        source.ErrorCode = "exceotion";
                        source.ErrorBody = ex.Message;
                        uploadList.Add(source);
                        if (source.LastFile)
                        {
                            FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                        }
                    }
                    return upLoadresult;
                }
                else
                {
                    LogMessager.WriteInfo("Onedrive upload file in folder get url error : " + urlResponse.ResponseCode + " = " + urlResponse.ResponseBody);
                    source.LoadStatus = false;
                    source.ErrorCode = urlResponse.ResponseCode;
                    source.ErrorBody = urlResponse.ResponseBody;
                    uploadList.Add(source);
                    if (source.LastFile)
                    {
                        FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                    }
                }
            }
            else
            {
                LogMessager.WriteInfo("Onedrive upload file in folder get url null");
                source.LoadStatus = false;
                source.ErrorCode = "uploadurl";
                source.ErrorBody = "IsNullOrEmpty";
                uploadList.Add(source);
                if (source.LastFile)
                {
                    FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                }
            }
            // Reached only after the two session failures; the upload path returns from inside.
            return false;
        }

        /// <summary>
        /// Creates an upload session for fileName under parentId. The body's conflictBehavior
        /// rename makes the service pick a new name rather than fail when the name exists. The
        /// token goes in a Bearer Authorization header, and callers must handle a null result.
        /// </summary>
        HttpResponse GetUploadUrl(string parentId,string fileName,string token)
        {
            var helper = new OneDriveUtilities();
            string url = helper.UploadUrl(parentId,fileName);
            string info = "{\"item\":{\"@microsoft.graph.conflictBehavior\":\"rename\"}}";
            var request = new HttpReqNetClient(url, "POST");
            request.TimeOutSet(10000);
            request.ContentType("application/json");
            request.AddHead("SampleID", "uwp-csharp-connect-sample");
            request.AddHead("SdkVersion", "Graph-dotnet-1.6.2");
            request.AddHead("Cache-Control", "no-store, no-cache");
            request.AddHead("Authorization", string.Format("Bearer {0}", token));
            return request.GetHttpResponse(info);
        }
    }
}
