/*
 * Uploads a local file to Dropbox using a bearer token and reports results through ProgressEvent
 * and FinishedEvent instead of throwing. Files under 7340032 bytes (7 × 1024 × 1024) are read
 * whole into memory and sent in one POST. Larger files go through UploadFileUtil in 2097152-byte
 * chunks against the start, append_v2 and finish endpoints built from DropboxUtilities.UploadUrl.
 * In the chunked path two lambdas share the local sessionId: the response handler stores it from
 * the first OK reply, and the header builder writes it into later Dropbox-API-Arg headers.
 * UpLoadFile reports one file and builds a new FileInformation on success. UpLoadFilelists
 * rewrites the caller's source in place, appends it to a caller-owned list, and raises
 * FinishedEvent with that list only when source.LastFile is set.
 */
using CloudObject;
using DropBoxdll.DropBoxModel;
using DropBoxdll.DropboxUrl;
using HttpLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ToolHelper.Serializa;

namespace DropBoxdll.DropBoxOperation
{
    /// <summary>
    /// 文件上传类
    /// </summary>
   public sealed class DropBoxUpLoadfile
    {
        #region 

        /// <summary>
        /// progress event
        /// </summary>
        public event Action<double, long, double, string> ProgressEvent;
        /// <summary>
        /// finished event
        /// </summary>
        public event Action<string, string, FileInformation, List<FileInformation>> FinishedEvent;


        /// <summary>
        /// upload file
        /// </summary>
        /// <param name="t">token</param>
        /// <param name="source">source</param>
        /// <param name="target">target</param>
        /// <param name="taskId">task id</param>
        /// <param name="ct">ct</param>
        public async Task<bool> UpLoadFile<T>(T t, FileInformation source, string target, string taskId, CancellationToken ct)
        {
            // The token arrives as a generic T; any T that is not a string becomes null here and
            // takes the same failure path as an empty token.
            var token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("DropBox UpLoad token is null");
                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";
                FinishedEvent(taskId, "Upload", source, null);
                return false;
            }
            // Four values mean the account root: "", "/", "root" or "0" with FileName "a.txt"
            // gives "/a.txt". Any other target is used as a folder prefix, so "/Photos" gives
            // "/Photos/a.txt".
            if (target == ""||target=="/"||target=="root"||target=="0")
            {
                target = string.Format("/{0}", source.FileName);
            }
            else
            {
                target = string.Format("{0}/{1}", target, source.FileName);
            }

            // Captured before the request because this path reports it as the total in its single
            // 100 % progress call.
            long totalsize = source.FileSize;       
            // A file strictly smaller than 7340032 bytes (7 MiB) takes the single-request path; a
            // file of exactly that size or larger is chunked.
            if (source.FileSize < 7340032)
            {
                var url = new DropboxUtilities();
                var uploadurl = url.UploaSmalldUrl();
                try
                {
                    using (FileStream sourcestream = new FileStream(source.FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // The buffer is sized from the FileSize the caller supplied, not from the
                        // stream, and the whole file stays in memory during the request; loadsize
                        // is the count Read actually returned.
                        byte[] readbytes = new byte[source.FileSize];
                        long loadsize = sourcestream.Read(readbytes, 0, readbytes.Length);
                        StringBuilder pathsb = new StringBuilder();
                        if (!string.IsNullOrEmpty(target))
                        {
                            pathsb.Append(ToolHelper.Common.CommonTools.ZHToUnicode(target));
                        }                       
                        // The upload options travel as JSON in the Dropbox-API-Arg header while
                        // the raw bytes form the body; autorename is true here but false in the
                        // chunked commit below.
                        string parm = "{\"path\":\"" + pathsb.ToString() + "\",\"mode\":\"add\",\"autorename\":true,\"mute\":false}";
                        HttpReqNetClient httpNetClient = new HttpReqNetClient(uploadurl, "POST");
                        httpNetClient.TimeOutSet(10000);
                        httpNetClient.AcceptSet("application/json");                       
                        httpNetClient.ContentType("application/octet-stream");
                        httpNetClient.AddHead("Authorization", string.Format("Bearer {0}", token));
                        httpNetClient.AddHead("Dropbox-API-Arg", parm);
                        Stopwatch st = new Stopwatch();
                        st.Start();
                        // The stopwatch covers only the HTTP call, so the speed figure leaves out
                        // the time spent reading the file.
                        var uploadresult = httpNetClient.GetHttpResponse(readbytes);
                        st.Stop();
                        if (uploadresult != null)
                        {
                            if (uploadresult.ResponseCode == "OK")
                            {
                                // Elapsed time is truncated to whole seconds and speed is in KB/s:
                                // 5242880 bytes in 2500 ms gives time 2 and speednum 5242880 /
                                // 1024 / 2 = 2560. Under one second, time is 0 and speed stays 0
                                // rather than dividing by zero.
                                long time = st.ElapsedMilliseconds / 1000;
                                long speednum = 0;
                                if (time > 0)
                                {
                                    speednum = loadsize / 1024 / time;
                                }                              
                                ProgressEvent(100, totalsize, speednum, taskId);
                                // The reply body is read as an EntriesItem, and path_display
                                // becomes FileId, so the new record identifies the file by its
                                // display path.
                                EntriesItem mode = SerializerHelper.DeserializeObject<EntriesItem>(uploadresult.ResponseBody);
                                FileInformation newfile = new FileInformation();
                                newfile.FileName = mode.name;
                                newfile.FileId = mode.path_display;
                                newfile.FileSize = mode.size;
                                newfile.LastModifiedDateTime = mode.server_modified;
                                newfile.IsFolder = false;
                                // ParentId is the display path with the last occurrence of the
                                // name cut off: FileId "/Docs/report.pdf" and FileName
                                // "report.pdf" give index 6 and ParentId "/Docs/", which keeps the
                                // trailing slash.
                                var num = newfile.FileId.LastIndexOf(newfile.FileName);
                                newfile.ParentId = newfile.FileId.Remove(num);
                                newfile.FilePath = source.FilePath;
                                newfile.LoadStatus = true;
                                FinishedEvent?.Invoke(taskId, "Upload", newfile, null);
                                return true;
                            }
                            else
                            {
                                // A non-OK reply is reported on the caller's source object with
                                // the server's code and body, and the method then falls through to
                                // return false.
                                source.LoadStatus = false;
                                source.ErrorCode = uploadresult.ResponseCode;
                                source.ErrorBody = uploadresult.ResponseBody;
                                FinishedEvent?.Invoke(taskId, "Upload", source, null);
                            }
                        }
                        else
                        {
                            // A null response object is reported under the code "uploadurl".
                            source.LoadStatus = false;
                            source.ErrorCode = "uploadurl";
                            source.ErrorBody = "IsNullOrEmpty";
                            FinishedEvent(taskId, "Upload", source, null);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception from opening, reading or sending is logged with its stack
                    // trace and reported with its message, after which the method returns false.
                    ToolHelper.SysLog.LogMessager.WriteInfo("Dropbox upload error : " + e.StackTrace);
                    if (source != null)
                    {
                        source.LoadStatus = false;
                        source.ErrorCode = "uploadurl";
                        source.ErrorBody = e.Message;
                    }
                    FinishedEvent(taskId, "Upload", source, null);
                }
                return false;
            }
            else
            {

                /// 获取upload url 初始化上传
                DropboxUtilities url = new DropboxUtilities();
                var receiveurl = url.UploadUrl();

                // The utility receives the file path and size rather than bytes, so it does its
                // own reading. ct reaches this path only through CancelToken.
                UploadEntity uploadEntity = new UploadEntity()
                {
                    FileSize = source.FileSize,
                    SourcePath = source.FilePath,
                    SourceName = source.FileName,
                    Method = "POST",
                    ChunkSize = 2097152,
                    TaskId = taskId,
                    CancelToken = ct
                };
                // Only the Authorization header goes in this fixed dictionary; headers that vary
                // per chunk are added by the callback below.
                IDictionary<string, string> paramdic = new Dictionary<string, string>() { { "Authorization", string.Format("Bearer {0}", token) } };
                // Empty until the first OK reply. The response handler uses that emptiness to tell
                // the start reply from later ones, and the header builder embeds the value in each
                // cursor, so those headers are right only after the start reply has been handled.
                string sessionId = "";

                // The first request goes to the start endpoint; for each chunk after that, the
                // header callback chooses the endpoint by setting unfixedHeadInfo.NewUrl.
                uploadEntity.Url = receiveurl + "/start";
              
                UploadFileUtil uploadUtil = new UploadFileUtil();
                bool upLoadresult = false;
                try
                {
                    // Three callbacks are passed: a header builder run per chunk with its client,
                    // chunk info and bytes; a progress relay; and a response handler that can halt
                    // the run through proceed.Proceed.
                    upLoadresult = await uploadUtil.UploadFile(uploadEntity, paramdic, (netClient, unfixedHeadInfo, bytes) =>
                    {
                        /// 设置 http请求的一些参数
                        netClient.ContentType("application/octet-stream");
                        netClient.ContentLength(bytes.Length);
                        // Chunk number 1 sends only {"close":false} with no cursor, matching the
                        // fact that sessionId may still be empty at that point.
                        if (unfixedHeadInfo.NumChunk == 1)
                        {
                            unfixedHeadInfo.NewUrl = receiveurl + "/append_v2";
                            netClient.AddHead("Dropbox-API-Arg", "{\"close\":false}");
                            return;
                        }
                        if (unfixedHeadInfo.NumChunk == (unfixedHeadInfo.NumChunks - 1))
                        {
                            unfixedHeadInfo.NewUrl = receiveurl + "/finish";
                            string parm = "{\"cursor\":{\"session_id\":\"" + sessionId + "\",\"offset\":" + unfixedHeadInfo.Offset +
                            "},\"close\":false}";
                            netClient.AddHead("Dropbox-API-Arg", parm);
                            return;
                        }
                        // The final chunk goes to finish with both the cursor and the commit. The
                        // commit path is built from target here, with mode add and autorename
                        // false.
                        if (unfixedHeadInfo.NumChunk == (unfixedHeadInfo.NumChunks))
                        {
                            unfixedHeadInfo.NewUrl = receiveurl + "/finish";
                          
                            StringBuilder pathsb = new StringBuilder();
                            if (!string.IsNullOrEmpty(target))
                            {
                                pathsb.Append(ToolHelper.Common.CommonTools.ZHToUnicode(target));
                            }                            
                            string parm = "{\"cursor\":{\"session_id\":\"" + sessionId + "\",\"offset\":" +
                            unfixedHeadInfo.Offset + "},\"commit\":{\"path\":\"" + pathsb.ToString() + "\",\"mode\":{\".tag\":\"add\"},\"autorename\":false,\"mute\":false}}";
                            netClient.AddHead("Dropbox-API-Arg", parm);
                            return;
                        }
                        // Any other chunk goes to append_v2 with the current offset and close
                        // false, which keeps the session open.
                        unfixedHeadInfo.NewUrl = receiveurl + "/append_v2";
                        string lastparm = "{\"cursor\":{\"session_id\":\"" + sessionId + "\",\"offset\":" + unfixedHeadInfo.Offset +
                            "},\"close\":false}";
                        netClient.AddHead("Dropbox-API-Arg", lastparm);
                        return;
                    }, (progress, total, speed, id) => {
                        // Progress values from the utility are forwarded unchanged; ?.Invoke means
                        // a missing subscriber is simply skipped.
                        ProgressEvent?.Invoke(progress, total, speed, id);
                    }, 0, (response, proceed) =>
                        {
                            // Any response code other than "OK" fails the whole upload.
                            if (response.ResponseCode == "OK")
                            {
                                // The first OK reply is taken as the session start and must
                                // contain a "session_id" key; otherwise the dictionary lookup
                                // throws KeyNotFoundException.
                                if (sessionId == "")
                                {
                                    Dictionary<string, String> dict = SerializerHelper.DeserializeObject<Dictionary<string, string>>(response.ResponseBody);
                                    sessionId = dict["session_id"];
                                }
                                else
                                {
                                    // A later OK reply whose body is the literal text null carries
                                    // no metadata and is skipped; any other body is treated as the
                                    // committed file's metadata.
                                    if (response.ResponseBody != "null")
                                    {
                                        EntriesItem mode = SerializerHelper.DeserializeObject<EntriesItem>(response.ResponseBody);
                                        FileInformation newfile = new FileInformation();
                                        newfile.FileName = mode.name;
                                        newfile.FileId = mode.path_display;
                                        newfile.FileSize = mode.size;
                                        newfile.LastModifiedDateTime = mode.server_modified;
                                        // A tag other than "folder" or "file" leaves IsFolder at
                                        // its default value.
                                        if (mode.tag == "folder")
                                        {
                                            newfile.IsFolder = true;
                                        }
                                        else if (mode.tag == "file")
                                        {
                                            newfile.IsFolder = false;
                                        }
                                        var num = newfile.FileId.LastIndexOf(newfile.FileName);
                                        newfile.ParentId = newfile.FileId.Remove(num);
                                        newfile.LoadStatus = true;
                                        FinishedEvent?.Invoke(taskId, "Upload", newfile, null);
                                    }
                                }
                            }
                            else
                            {
                                // Setting Proceed to false is how the handler asks the utility to
                                // stop, and the failure is reported on source with the server's
                                // code and body.
                                proceed.Proceed = false;
                                source.LoadStatus = false;
                                source.ErrorCode = response.ResponseCode;
                                source.ErrorBody = response.ResponseBody;
                                FinishedEvent?.Invoke(taskId, "Upload", source, null);
                            }
                        });
                    // A false result from the utility is reported as "taskcancel", in addition to
                    // any report the response handler has already made.
                    if (!upLoadresult)
                    {
                        source.LoadStatus = false;
                        source.ErrorCode = "uploadresult";
                        source.ErrorBody = "taskcancel";
                        FinishedEvent?.Invoke(taskId, "Upload", source, null);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions that reach the await are logged by message only and reported
                    // under "exception"; upLoadresult then stays false.
                    ToolHelper.SysLog.LogMessager.WriteInfo("Upload file error : " + e.Message);
                    source.LoadStatus = false;
                    source.ErrorCode = "exception";
                    source.ErrorBody = e.Message;
                    FinishedEvent?.Invoke(taskId, "Upload", source, null);
                }
                // Returns the utility's result, or false when the utility threw.
                return upLoadresult;

            }
        }

        /// <summary>
        /// upload file lists
        /// </summary>
        /// <param name="t">token</param>
        /// <param name="source">source</param>
        /// <param name="uploadList">fileinformation lists</param>
        /// <param name="totalsize">total size</param>
        /// <param name="loadsize">loadsize</param>
        /// <param name="taskId">task id</param>
        /// <param name="ct">ct</param>
        /// <returns>result</returns>
        public async Task<bool> UpLoadFilelists<T>(T t, FileInformation source, List<FileInformation> uploadList, long totalsize, long loadsize, string taskId, CancellationToken ct)
        {
            // Same token rule as UpLoadFile, but the failed source is appended to uploadList, and
            // the list is reported only when this is the last file.
            var token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("DropBox UpLoad token is null");
                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";
                uploadList.Add(source);
                if (source.LastFile)
                {
                    FinishedEvent(taskId, "Upload", null, uploadList);
                }
                return false;
            }

            var target = "";
            // The destination folder comes from source.ParentId instead of a separate target: "",
            // "root" and "/" mean the root, but "0" is not treated as root here.
            if (source.ParentId == "" || source.ParentId == "root" ||source.ParentId=="/")
            {
                target = string.Format("/{0}", source.FileName);
            }
            else
            {
                target = string.Format("{0}/{1}", source.ParentId, source.FileName);
            }          
            // Same 7340032-byte split between one request and chunks as in the single-file method.
            if (source.FileSize < 7340032)
            {
                var url = new DropboxUtilities();
                 var uploadurl = url.UploaSmalldUrl();
                try
                {
                    using (FileStream sourcestream = new FileStream(source.FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        byte[] readbytes = new byte[source.FileSize];
                        long loadsize1 = sourcestream.Read(readbytes, 0, readbytes.Length);
                        StringBuilder pathsb = new StringBuilder();
                        if (!string.IsNullOrEmpty(target))
                        {
                            pathsb.Append(ToolHelper.Common.CommonTools.ZHToUnicode(target));
                        }                      
                        HttpReqNetClient httpNetClient = new HttpReqNetClient(uploadurl, "POST");
                        httpNetClient.TimeOutSet(10000);
                        httpNetClient.ContentType("application/octet-stream");
                        httpNetClient.AddHead("Authorization", string.Format("Bearer {0}", token));
                        httpNetClient.AddHead("Dropbox-API-Arg", "{\"path\":\"" + pathsb.ToString() + "\",\"mode\":\"add\",\"autorename\":true,\"mute\":false}");
                        Stopwatch st = new Stopwatch();
                        st.Start();
                        var uploadresult = httpNetClient.GetHttpResponse(readbytes);
                        st.Stop();
                        if (uploadresult != null)
                        {
                            if (uploadresult.ResponseCode == "OK")
                            {
                                long time = st.ElapsedMilliseconds / 1000;
                                long speednum = 0;
                                if (time > 0)
                                {
                                    speednum = loadsize1 / 1024 / time;
                                }
                                // Progress covers the whole batch: loadsize is what earlier files
                                // already sent and totalsize is the batch total. So 4000000
                                // already sent plus 1000000 now, over a total of 10000000, gives
                                // 50.
                                var progress = (loadsize + loadsize1) / (double)totalsize * 100;
                                ProgressEvent(progress, totalsize, speednum, taskId);
                                EntriesItem mode = SerializerHelper.DeserializeObject<EntriesItem>(uploadresult.ResponseBody);
                                // Unlike UpLoadFile, the caller's source object is overwritten
                                // with the server metadata, so the list holds the same instances
                                // the caller passed in.
                                source.FileName = mode.name;
                                source.FileId = mode.path_display;
                                source.FileSize = mode.size;
                                source.LastModifiedDateTime = mode.server_modified;
                                source.IsFolder = false;
                                var num = source.FileId.LastIndexOf(source.FileName);
                                source.ParentId = source.FileId.Remove(num);
                                source.LoadStatus = true;
                                uploadList.Add(source);
                                // Only the file flagged LastFile raises FinishedEvent, with null
                                // in the single-file slot and the whole accumulated list as the
                                // fourth argument.
                                if (source.LastFile)
                                {
                                    FinishedEvent(taskId, "Upload", null, uploadList);
                                }
                                return true;
                            }
                            else
                            {
                                source.LoadStatus = false;
                                source.ErrorCode = uploadresult.ResponseCode;
                                source.ErrorBody = uploadresult.ResponseBody;
                                uploadList.Add(source);
                                if (source.LastFile)
                                {
                                    FinishedEvent(taskId, "Upload", null, uploadList);
                                }
                            }
                        }
                        else
                        {
                            source.LoadStatus = false;
                            source.ErrorCode = "uploadurl";
                            source.ErrorBody = "IsNullOrEmpty";
                            uploadList.Add(source);
                            if (source.LastFile)
                            {
                                FinishedEvent(taskId, "Upload", null, uploadList);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    ToolHelper.SysLog.LogMessager.WriteInfo("dropbox upload file exception1:" + e.Message);
                    if (source != null)
                    {
                        source.LoadStatus = false;
                        source.ErrorCode = "uploadurl";
                        source.ErrorBody = "IsNullOrEmpty";
                        uploadList.Add(source);
                        if (source.LastFile)
                        {
                            FinishedEvent(taskId, "Upload", null, uploadList);
                        }
                    }
                }
                return false;
            }
            else
            {

                /// 获取upload url 初始化上传
                DropboxUtilities url = new DropboxUtilities();
                var receiveurl = url.UploadUrl();

                // Unlike UpLoadFile, Totalsize is set here and the loadsize argument is passed to
                // UploadFilelist, which gives the utility both the batch total and the bytes
                // already sent by earlier files.
                UploadEntity uploadEntity = new UploadEntity()
                {
                    FileSize = source.FileSize,
                    SourcePath = source.FilePath,
                    SourceName = source.FileName,
                    Method = "POST",
                    ChunkSize = 2097152,
                    TaskId = taskId,
                    CancelToken = ct,
                    Totalsize = totalsize
                };
                IDictionary<string, string> paramdic = new Dictionary<string, string>() { { "Authorization", string.Format("Bearer {0}", token) } };
                // A fresh sessionId for each call, so every large file in a batch starts again
                // from the start endpoint.
                string sessionId = "";

                uploadEntity.Url = receiveurl + "/start";           
                UploadFileUtil uploadUtil = new UploadFileUtil();
                bool upLoadresult = false;
                try
                {
                    // The header and progress callbacks match UpLoadFile's; the difference is in
                    // the response handler, which writes into source and the shared list.
                    upLoadresult = await uploadUtil.UploadFilelist(uploadEntity, paramdic, loadsize, (netClient, unfixedHeadInfo, bytes) =>
                    {
                        /// 设置 http请求的一些参数
                        netClient.ContentType("application/octet-stream");
                        netClient.ContentLength(bytes.Length);
                        if (unfixedHeadInfo.NumChunk == 1)
                        {
                            unfixedHeadInfo.NewUrl = receiveurl + "/append_v2";
                            netClient.AddHead("Dropbox-API-Arg", "{\"close\":false}");
                            return;
                        }
                        if (unfixedHeadInfo.NumChunk == (unfixedHeadInfo.NumChunks - 1))
                        {
                            unfixedHeadInfo.NewUrl = receiveurl + "/finish";
                            string parm = "{\"cursor\":{\"session_id\":\"" + sessionId + "\",\"offset\":" + unfixedHeadInfo.Offset +
                            "},\"close\":false}";
                            netClient.AddHead("Dropbox-API-Arg", parm);
                            return;
                        }
                        if (unfixedHeadInfo.NumChunk == (unfixedHeadInfo.NumChunks))
                        {
                            unfixedHeadInfo.NewUrl = receiveurl + "/finish";
                            
                            StringBuilder pathsb = new StringBuilder();
                            if (!string.IsNullOrEmpty(target))
                            {
                                pathsb.Append(ToolHelper.Common.CommonTools.ZHToUnicode(target));
                            }
                            

                            string parm = "{\"cursor\":{\"session_id\":\"" + sessionId + "\",\"offset\":" +
                            unfixedHeadInfo.Offset + "},\"commit\":{\"path\":\"" + pathsb.ToString() + "\",\"mode\":{\".tag\":\"add\"},\"autorename\":false,\"mute\":false}}";

                            netClient.AddHead("Dropbox-API-Arg", parm);
                            return;
                        }
                        unfixedHeadInfo.NewUrl = receiveurl + "/append_v2";
                        string lastparm = "{\"cursor\":{\"session_id\":\"" + sessionId + "\",\"offset\":" + unfixedHeadInfo.Offset +
                            "},\"close\":false}";
                        netClient.AddHead("Dropbox-API-Arg", lastparm);
                        return;
                    }, (progress, total, speed, id) =>
                    {
                        ProgressEvent?.Invoke(progress, total, speed, id);
                    }, 0, (response, proceed) =>
                    {
                        if (response.ResponseCode == "OK")
                        {
                            if (sessionId == "")
                            {
                                Dictionary<string, String> dict = SerializerHelper.DeserializeObject<Dictionary<string, string>>(response.ResponseBody);
                                sessionId = dict["session_id"];
                            }
                            else
                            {
                                // The metadata reply marks the file as done: source is updated and
                                // appended, and the list is reported if this is the last file.
                                if (response.ResponseBody != "null")
                                {
                                    EntriesItem mode = SerializerHelper.DeserializeObject<EntriesItem>(response.ResponseBody);
                                    source.FileName = mode.name;
                                    source.FileId = mode.path_display;
                                    source.FileSize = mode.size;
                                    source.LastModifiedDateTime = mode.server_modified;
                                    if (mode.tag == "folder")
                                    {
                                        source.IsFolder = true;
                                    }
                                    else if (mode.tag == "file")
                                    {
                                        source.IsFolder = false;
                                    }
                                    var num = source.FileId.LastIndexOf(source.FileName);
                                    source.ParentId = source.FileId.Remove(num);
                                    source.LoadStatus = true;
                                    uploadList.Add(source);
                                    if (source.LastFile)
                                    {
                                        FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // On a non-OK reply the utility is asked to stop, and the failed
                            // source still goes into the list, so the final report includes
                            // failures.
                            proceed.Proceed = false;
                            source.LoadStatus = false;
                            source.ErrorCode = response.ResponseCode;
                            source.ErrorBody = response.ResponseBody;
                            uploadList.Add(source);
                            if (source.LastFile)
                            {
                                FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                            }
                        }
                    });
                }
                catch (Exception e)
                {
                    // Exceptions also append the failed source, and if it is the last file the
                    // batch report is raised from here.
                    ToolHelper.SysLog.LogMessager.WriteInfo("dropbox upload file exception2:" + e.Message);
                    source.LoadStatus = false;
                    source.ErrorCode = "exception";
                    source.ErrorBody = e.Message;
                    uploadList.Add(source);
                    if (source.LastFile)
                    {
                        FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                    }
                }
                // Returns the utility's result, or false when the utility threw.
                return upLoadresult;
            }        

        }

       

        #endregion
    }
}
