namespace Boxdll.BoxOperation
{
    using CloudObject;
    using ToolHelper;
    using ToolHelper.Serializa;
    using Boxdll.BoxModel;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Box文件上传
    /// </summary>
    public sealed class BoxUploadFile
    {
        public event Action<double, long, double, string> ProgressEvent;        
        public event Action<string, string, FileInformation, List<FileInformation>> FinishedEvent;

        #region 单文件上传，多文件上传

        /// <summary>
        /// 单文件上传
        /// target=root，上传到根目录
        /// </summary>
        public async Task<bool> UpLoadFile<T>(T t, FileInformation source, string target, string taskId, CancellationToken ct)
        {
            // Token arrives as generic T and is recovered with an "as" cast, so a non-string T
            // yields null and takes the same failure path as an empty token. Every outcome reports
            // through FinishedEvent with this single file and a null list, and every path except
            // the success returns false.
            string token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("Box upload token is null");
                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";
                this.FinishedEvent?.Invoke(taskId, "Upload", source, null);
                return false;
            }
            // Empty, "root" and "/" all map to folder id "0", which is the id this code uses for
            // the root folder.
            if (string.IsNullOrEmpty(target) || target == "root" || target == "/") target = "0";
            // 20971520 = 20 * 1024 * 1024, i.e. 20 MiB. Smaller files go up in one multipart POST.
            // The rest use an upload session with chunked parts and a final commit.
            if (source.FileSize < 20971520)
            {
                BoxUrl.BoxUtilities boxutilit = new BoxUrl.BoxUtilities();
                string upurl = boxutilit.UpsmallFile();
                BoxPostData.BoxPD boxpd = new BoxPostData.BoxPD();
                string attrdatstr = boxpd.UploadSmallFile(target, source.FileName);
                try
                {
                    // The whole file is buffered in memory, sized from the FileSize metadata
                    // rather than the stream length. readsize is used only for the speed figure.
                    byte[] bytes = new byte[source.FileSize];
                    // A fresh GUID serves as the multipart delimiter. The same value must appear
                    // in the Content-Type header and in FormData, or the server cannot split the
                    // parts.
                    string boundary = Guid.NewGuid().ToString();
                    long readsize = 0;
                    // FileShare.ReadWrite lets the file open even while another process holds it
                    // open for writing.
                    using (FileStream fstream = new FileStream(source.FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        readsize = fstream.Read(bytes, 0, bytes.Length);
                    }
                    byte[] data = this.FormData(boundary, attrdatstr, source.FileName, source.FilePath, bytes);
                    HttpLib.HttpReqNetClient reqclient = new HttpLib.HttpReqNetClient(upurl, "POST");
                    reqclient.AddHead("Authorization", $"Bearer {token}");
                    reqclient.UserAgentSet("Box Windows SDK v3.2.0");
                    reqclient.ContentType($"multipart/form-data; boundary=\"{boundary}\"");
                    reqclient.ContentLength(data.Length);

                    Stopwatch watch = new Stopwatch();
                    watch.Start();
                    // The stopwatch brackets only the HTTP exchange, so the speed excludes file
                    // reading and body building.
                    HttpLib.HttpResponse Response = reqclient.GetHttpResponse(data);
                    watch.Stop();
                    if (Response != null)
                    {
                        // Success is matched on the status name string, "Created" (HTTP 201), not
                        // on a numeric code.
                        if (Response.ResponseCode == "Created")
                        {
                            // These are integer divisions, so the elapsed time is whole seconds
                            // and anything under 1 s leaves speed at 0. Example: 3,000,000 bytes
                            // in 2,500 ms gives 2 s, then 3,000,000 / 1024 = 2929, then 2929 / 2 =
                            // 1464 KB/s.
                            var spandtime = watch.ElapsedMilliseconds / 1000;
                            double speed = 0d;
                            if (spandtime > 0)
                            {
                                speed = readsize / 1024 / spandtime;
                            }
                            // The small-file path reports progress once, at 100, with the file
                            // size as the total.
                            this.ProgressEvent?.Invoke(100, source.FileSize, speed, taskId);
                            source.LoadStatus = true;
                            this.FinishedEvent?.Invoke(taskId, "Upload", source, null);
                            return true;
                        }
                        else
                        {
                            source.LoadStatus = false;
                            source.ErrorCode = Response.ResponseCode;
                            source.ErrorBody = Response.ResponseBody;
                            this.FinishedEvent?.Invoke(taskId, "Upload", source, null);
                        }
                    }
                    else
                    {
                        ToolHelper.SysLog.LogMessager.WriteInfo("Box Upload small file error : NoResponse");
                        source.LoadStatus = false;
                        source.ErrorCode = "result";
                        source.ErrorBody = "NoResponse";
                        this.FinishedEvent?.Invoke(taskId, "Upload", source, null);
                    }

                }
                catch (Exception ex)
                {
                    ToolHelper.SysLog.LogMessager.WriteInfo("Box Upload small file error : " + ex.StackTrace);
                    source.LoadStatus = false;
                    source.ErrorCode = "exception";
                    source.ErrorBody = ex.Message;
                    this.FinishedEvent?.Invoke(taskId, "Upload", source, null);
                }

            }
            else
            {
                // The session request body is JSON with folder_id, file_size and file_name.
                // file_size is serialized as a number.
                Dictionary<string, object> postparam = new Dictionary<string, object>();
                postparam.Add("folder_id", target);
                postparam.Add("file_size", source.FileSize);
                postparam.Add("file_name", source.FileName);
                string postdata = SerializerHelper.SerializerObject(postparam);
                HttpLib.HttpResponse result = this.GetSessionId(postdata, token);
                if (result != null)
                {
                    if (result.ResponseCode == "Created")
                    {
                        try
                        {
                            // The session response supplies part_size, used as the chunk size, and
                            // the upload_part and commit endpoints used below.
                            SessionRoot sessionroot = SerializerHelper.DeserializeObject<SessionRoot>(result.ResponseBody);
                            HttpLib.UploadEntity uploadentity = new HttpLib.UploadEntity()
                            {
                                FileSize = source.FileSize,
                                SourcePath = source.FilePath,
                                SourceName = source.FileName,
                                Method = "PUT",
                                ChunkSize = sessionroot.part_size,
                                TaskId = taskId,
                                CancelToken = ct,
                                Url = sessionroot.session_endpoints.upload_part
                            };
                            Action<HttpLib.HttpReqNetClient, HttpLib.UnfixedHeadInfo, byte[]> attachnetclienthand = (netclient, unfixedHeadInfo, bytes) =>
                            {

                                // The range end is inclusive, hence the -1. Example: offset
                                // 8388608, block 8388608, file 20971521 gives "bytes
                                // 8388608-16777215/20971521".
                                string contentrange = string.Format("bytes {0}-{1}/{2}", unfixedHeadInfo.Offset, unfixedHeadInfo.Offset + unfixedHeadInfo.BlockSize - 1, unfixedHeadInfo.FileSize);
                                netclient.ContentLength(bytes.Length);
                                netclient.AddHead("Content-Range", contentrange);
                                // Each part carries its own Digest header: the base64 SHA-1 of
                                // exactly the bytes sent in that part.
                                netclient.AddHead("Digest", string.Format("sha={0}", Hash(bytes)));
                            };
                            Action<double, long, double, string> progressaction = (progress, total, speed, taskid) =>
                             {
                                 this.ProgressEvent?.Invoke(progress, total, speed, taskid);
                             };
                            IDictionary<string, string> headkeyvalue = new Dictionary<string, string>() {
                              {"Authorization",string.Format("Bearer {0}",token) }
                            };
                            HttpLib.UploadFileUtil uploadUtil = new HttpLib.UploadFileUtil();
                            List<Part> uploadPartlist = new List<Part>();
                            // This callback runs once per part response. "OK" records the returned
                            // part and lets the upload continue. Any other status sets Proceed to
                            // false. Parts are committed in the order they are added here.
                            bool uploadresult = await uploadUtil.UploadFile(uploadentity, headkeyvalue, attachnetclienthand, progressaction, 0, (response, keepupload) =>
                             {
                                 if (response.ResponseCode == "OK")
                                 {
                                     keepupload.Proceed = true;
                                     UploadPart uploadpart = SerializerHelper.DeserializeObject<UploadPart>(response.ResponseBody);
                                     uploadPartlist.Add(uploadpart.part);
                                 }
                                 else
                                 {
                                     keepupload.Proceed = false;
                                 }
                             });
                            // Commit happens only when the helper reports success and at least one
                            // part was recorded. A true result with an empty list still counts as
                            // a failure.
                            if (uploadresult && uploadPartlist.Count > 0)
                            {
                                Dictionary<string, object> dic = new Dictionary<string, object>();
                                dic.Add("parts", uploadPartlist);
                                // The local last-write time is sent with its UTC offset (zzz, e.g.
                                // +08:00). InvariantCulture keeps the digits and separators
                                // independent of the machine locale.
                                dic.Add("content_modified_at", File.GetLastWriteTime(source.FilePath).ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture));
                                string uploaddata = SerializerHelper.SerializerObject(dic);
                                // The whole-file digest for the commit header is computed by
                                // reading the file again after all parts are sent.
                                string digest = Sha1Util.ComputeFileSha1Md5(source.FilePath);
                                HttpLib.HttpResponse uploadresponse = this.UploadlargefileCommit(uploaddata, token, sessionroot.session_endpoints.commit, digest);
                                if (uploadresponse != null)
                                {
                                    if (uploadresponse.ResponseCode == "Created")
                                    {
                                        UploadSuccess uploadSuccess = SerializerHelper.DeserializeObject<UploadSuccess>(uploadresponse.ResponseBody);
                                        // Server metadata overwrites the local fields only when
                                        // the commit returns at least one entry. Otherwise source
                                        // keeps its local values and the upload still counts as
                                        // successful.
                                        if (uploadSuccess != null && uploadSuccess.entries != null && uploadSuccess.entries.Count > 0)
                                        {
                                            EntriesItem entries = uploadSuccess.entries[0];
                                            source.FileId = entries.id;
                                            source.FileName = entries.name;
                                            source.FileSize = entries.size;
                                            source.ParentId = entries.parent.id;
                                            source.CreatedDateTime = entries.created_at;
                                            source.LastModifiedDateTime = entries.modified_at;
                                            if (entries.type == "folder")
                                            {
                                                source.IsFolder = true;
                                            }
                                            else
                                            {
                                                source.IsFolder = false;
                                            }
                                        }
                                        source.LoadStatus = true;
                                        this.FinishedEvent?.Invoke(taskId, "Upload", source, null);
                                        return true;
                                    }
                                    else
                                    {
                                        ToolHelper.SysLog.LogMessager.WriteInfo("Box Upload large file error : NoResponse");
                                        source.LoadStatus = false;
                                        source.ErrorCode = uploadresponse.ResponseCode;
                                        source.ErrorBody = uploadresponse.ResponseBody;
                                        this.FinishedEvent?.Invoke(taskId, "Upload", source, null);
                                    }
                                }
                                else
                                {
                                    ToolHelper.SysLog.LogMessager.WriteInfo("box UploadlargefileCommit error");
                                    source.LoadStatus = false;
                                    source.ErrorCode = "UploadlargefileCommit";
                                    source.ErrorBody = "result is null";
                                    this.FinishedEvent?.Invoke(taskId, "Upload", source, null);

                                }
                            }
                            else
                            {
                                ToolHelper.SysLog.LogMessager.WriteInfo("Box Upload large file false ");
                                source.LoadStatus = false;
                                source.ErrorCode = "upLoadresult";
                                source.ErrorBody = "false";
                                this.FinishedEvent?.Invoke(taskId, "Upload", source, null);
                            }
                        }
                        catch (Exception ex)
                        {
                            ToolHelper.SysLog.LogMessager.WriteInfo("Box Upload large file Exception : " + ex.StackTrace);
                            source.LoadStatus = false;
                            source.ErrorCode = "exception";
                            source.ErrorBody = ex.Message;
                            this.FinishedEvent?.Invoke(taskId, "Upload", source, null);
                        }
                    }
                    else
                    {
                        ToolHelper.SysLog.LogMessager.WriteInfo("Box Upload large file error : NoResponse");
                        source.LoadStatus = false;
                        source.ErrorCode = result.ResponseCode;
                        source.ErrorBody = result.ResponseBody;
                        this.FinishedEvent?.Invoke(taskId, "Upload", source, null);
                    }
                }
                else
                {
                    source.LoadStatus = false;
                    source.ErrorCode = "GetSessionId";
                    source.ErrorBody = "result is null";
                    this.FinishedEvent?.Invoke(taskId, "Upload", source, null);
                }

            }
            return false;
        }

        /// <summary>
        /// 多文件上传
        /// </summary>
        public async Task<bool> UpLoadFilelists<T>(T t, FileInformation source, List<FileInformation> uploadList, long totalsize, long loadsize, string taskId, CancellationToken ct)
        {
            // Same flow as UpLoadFile, but each result is appended to the shared uploadList.
            // FinishedEvent fires with the whole list, and a null single file, only when
            // source.LastFile is set, so the caller must flag the final file.
            string token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("DropBox UpLoad token is null");
                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";
                uploadList.Add(source);
                if (source.LastFile) this.FinishedEvent.Invoke(taskId, "Upload", null, uploadList);
                return false;
            }
            if (source.FileSize < 20971520)
            {
                BoxUrl.BoxUtilities boxutilit = new BoxUrl.BoxUtilities();
                string upurl = boxutilit.UpsmallFile();
                BoxPostData.BoxPD boxpd = new BoxPostData.BoxPD();
                // The destination is source.ParentId. Unlike UpLoadFile, no root-name mapping to
                // "0" is applied here.
                string attrdatstr = boxpd.UploadSmallFile(source.ParentId, source.FileName);
                try
                {
                    byte[] bytes = new byte[source.FileSize];
                    string boundary = Guid.NewGuid().ToString();
                    long readsize = 0;
                    using (FileStream fstream = new FileStream(source.FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        readsize = fstream.Read(bytes, 0, bytes.Length);
                    }
                    byte[] data = this.FormData(boundary, attrdatstr, source.FileName, source.FilePath, bytes);
                    HttpLib.HttpReqNetClient reqclient = new HttpLib.HttpReqNetClient(upurl, "POST");
                    reqclient.TimeOutSet(10000);
                    reqclient.AddHead("Authorization", $"Bearer {token}");
                    reqclient.UserAgentSet("Box Windows SDK v3.2.0");
                    reqclient.ContentType($"multipart/form-data; boundary=\"{boundary}\"");
                    Stopwatch watch = new Stopwatch();
                    watch.Start();
                    reqclient.ContentLength(data.Length);
                    HttpLib.HttpResponse Response = reqclient.GetHttpResponse(data);
                    watch.Stop();
                    if (Response != null)
                    {
                        if (Response.ResponseCode == "Created")
                        {
                            var spandtime = watch.ElapsedMilliseconds / 1000;
                            double speed = 0d;
                            if (spandtime > 0)
                            {
                                speed = readsize / 1024 / spandtime;
                            }
                            // Progress is measured over the whole batch. Example: loadsize 30 MB,
                            // file 10 MB, totalsize 80 MB gives (30 + 10) / 80 * 100 = 50. With
                            // totalsize 0 this is double division and yields Infinity or NaN, not
                            // an exception.
                            double progress = (double)(loadsize + source.FileSize) / totalsize * 100;
                            this.ProgressEvent?.Invoke(progress, totalsize, speed, taskId);
                            source.LoadStatus = true;
                            uploadList.Add(source);
                            if (source.LastFile) this.FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                            return true;
                        }
                        else
                        {
                            source.LoadStatus = false;
                            source.ErrorCode = Response.ResponseCode;
                            source.ErrorBody = Response.ResponseBody;
                            uploadList.Add(source);
                            if (source.LastFile) this.FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                        }
                    }
                    else
                    {
                        ToolHelper.SysLog.LogMessager.WriteInfo("Box Upload small file error : NoResponse");
                        source.LoadStatus = false;
                        source.ErrorCode = "result";
                        source.ErrorBody = "NoResponse";
                        uploadList.Add(source);
                        if (source.LastFile) this.FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                    }

                }
                catch (Exception ex)
                {
                    ToolHelper.SysLog.LogMessager.WriteInfo("Box Upload small file error : " + ex.StackTrace);
                    source.LoadStatus = false;
                    source.ErrorCode = "exception";
                    source.ErrorBody = ex.Message;
                    uploadList.Add(source);
                    if (source.LastFile) this.FinishedEvent.Invoke(taskId, "Upload", null, uploadList);
                }

            }
            else
            {
                Dictionary<string, object> postparam = new Dictionary<string, object>();
                postparam.Add("folder_id", source.ParentId);
                postparam.Add("file_size", source.FileSize);
                postparam.Add("file_name", source.FileName);
                string postdata = SerializerHelper.SerializerObject(postparam);
                HttpLib.HttpResponse result = this.GetSessionId(postdata, token);
                if (result != null)
                {
                    if (result.ResponseCode == "Created")
                    {
                        try
                        {
                            SessionRoot sessionroot = SerializerHelper.DeserializeObject<SessionRoot>(result.ResponseBody);
                            // Totalsize, plus the loadsize passed to UploadFilelist below, give
                            // the helper the batch-wide sizes alongside the per-file ones.
                            HttpLib.UploadEntity uploadentity = new HttpLib.UploadEntity()
                            {
                                FileSize = source.FileSize,
                                SourcePath = source.FilePath,
                                SourceName = source.FileName,
                                Method = "PUT",
                                ChunkSize = sessionroot.part_size,
                                TaskId = taskId,
                                CancelToken = ct,
                                Url = sessionroot.session_endpoints.upload_part,
                                Totalsize = totalsize,
                            };
                            Action<HttpLib.HttpReqNetClient, HttpLib.UnfixedHeadInfo, byte[]> attachnetclienthand = (netclient, unfixedHeadInfo, bytes) =>
                            {

                                string contentrange = string.Format("bytes {0}-{1}/{2}", unfixedHeadInfo.Offset, unfixedHeadInfo.Offset + unfixedHeadInfo.BlockSize - 1, unfixedHeadInfo.FileSize);
                                netclient.ContentLength(bytes.Length);
                                netclient.AddHead("Content-Range", contentrange);
                                netclient.AddHead("Digest", string.Format("sha={0}", Hash(bytes)));

                            };
                            Action<double, long, double, string> progressaction = (progress, total, speed, taskid) =>
                            {
                                this.ProgressEvent?.Invoke(progress, total, speed, taskid);
                            };

                            IDictionary<string, string> headkeyvalue = new Dictionary<string, string>() {
                              {"Authorization",string.Format("Bearer {0}",token) }
                            };
                            HttpLib.UploadFileUtil uploadUtil = new HttpLib.UploadFileUtil();
                            List<Part> uploadPartlist = new List<Part>();
                            // Same per-part rule as the single-file upload: only "OK" responses
                            // add a part and keep the upload going.
                            bool uploadresult = await uploadUtil.UploadFilelist(uploadentity, headkeyvalue, loadsize, attachnetclienthand, progressaction, 0, (response, keepupload) =>
                            {
                                if (response.ResponseCode == "OK")
                                {
                                    keepupload.Proceed = true;
                                    UploadPart uploadpart = SerializerHelper.DeserializeObject<UploadPart>(response.ResponseBody);
                                    uploadPartlist.Add(uploadpart.part);
                                }
                                else
                                {
                                    keepupload.Proceed = false;
                                }
                            });
                            if (uploadresult && uploadPartlist.Count > 0)
                            {
                                Dictionary<string, object> dic = new Dictionary<string, object>();
                                dic.Add("parts", uploadPartlist);
                                dic.Add("content_modified_at", File.GetLastWriteTime(source.FilePath).ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture));
                                string uploaddata = SerializerHelper.SerializerObject(dic);
                                string digest = Sha1Util.ComputeFileSha1Md5(source.FilePath);
                                HttpLib.HttpResponse uploadresponse = this.UploadlargefileCommit(uploaddata, token, sessionroot.session_endpoints.commit, digest);
                                if (uploadresponse != null)
                                {
                                    if (uploadresponse.ResponseCode == "Created")
                                    {
                                        UploadSuccess uploadSuccess = SerializerHelper.DeserializeObject<UploadSuccess>(uploadresponse.ResponseBody);
                                        if (uploadSuccess != null && uploadSuccess.entries != null && uploadSuccess.entries.Count > 0)
                                        {
                                            EntriesItem entries = uploadSuccess.entries[0];
                                            source.FileId = entries.id;
                                            source.FileName = entries.name;
                                            source.FileSize = entries.size;
                                            source.ParentId = entries.parent.id;
                                            source.CreatedDateTime = entries.created_at;
                                            source.LastModifiedDateTime = entries.modified_at;
                                            if (entries.type == "folder")
                                            {
                                                source.IsFolder = true;
                                            }
                                            else
                                            {
                                                source.IsFolder = false;
                                            }
                                        }
                                        source.LoadStatus = true;
                                        uploadList.Add(source);
                                        if (source.LastFile) this.FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                                       
                                        return true;
                                    }
                                    else
                                    {
                                        ToolHelper.SysLog.LogMessager.WriteInfo("Box Upload large file error : NoResponse");
                                        source.LoadStatus = false;
                                        source.ErrorCode = uploadresponse.ResponseCode;
                                        source.ErrorBody = uploadresponse.ResponseBody;
                                        uploadList.Add(source);
                                        if (source.LastFile) this.FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);

                                    }
                                }
                                else
                                {
                                    ToolHelper.SysLog.LogMessager.WriteInfo("box UploadlargefileCommit error");
                                    source.LoadStatus = false;
                                    source.ErrorCode = "UploadlargefileCommit";
                                    source.ErrorBody = "result is null";
                                    uploadList.Add(source);
                                    if (source.LastFile) this.FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);

                                }
                            }
                            else
                            {
                                ToolHelper.SysLog.LogMessager.WriteInfo("Box Upload large file false ");
                                source.LoadStatus = false;
                                source.ErrorCode = "upLoadresult";
                                source.ErrorBody = "false";
                                uploadList.Add(source);
                                if (source.LastFile) this.FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                            }
                        }
                        catch (Exception ex)
                        {
                            ToolHelper.SysLog.LogMessager.WriteInfo("Box Upload large file Exception : " + ex.StackTrace);
                            source.LoadStatus = false;
                            source.ErrorCode = "exception";
                            source.ErrorBody = ex.Message;
                            uploadList.Add(source);
                            if (source.LastFile) this.FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                        }
                    }
                    else
                    {
                        ToolHelper.SysLog.LogMessager.WriteInfo("Box Upload large file error : NoResponse");
                        source.LoadStatus = false;
                        source.ErrorCode = result.ResponseCode;
                        source.ErrorBody = result.ResponseBody;
                        uploadList.Add(source);
                        if (source.LastFile) this.FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                    }
                }
                else
                {
                    source.LoadStatus = false;
                    source.ErrorCode = "GetSessionId";
                    source.ErrorBody = "result is null";
                    uploadList.Add(source);
                    if (source.LastFile) this.FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                }

            }
            return false;
        }

        #endregion


        #region 工具方法
        /// <summary>
        /// 格式化报文
        /// </summary>
        public byte[] FormData(string boundary, string attributeJsonData, string fileName, string filePath, byte[] bytes)
        {
            // Body layout: an "attributes" part with the JSON text, a "file" part with the raw
            // bytes, then the closing delimiter ending in "--". Each part's headers end with a
            // blank line (CRLF CRLF). fileName is inserted as given, between quotes.
            StringBuilder sb = new StringBuilder();
            sb.Append($"--{boundary}\r\n");
            sb.Append("Content-Type: text/plain; charset=utf-8\r\n");
            sb.Append("Content-Disposition: form-data; name=\"attributes\"\r\n\r\n");
            sb.Append(attributeJsonData + "\r\n");
            sb.Append($"--{boundary}\r\n");
            sb.Append($"Content-Disposition: form-data; name=\"file\"; filename=\"{fileName}\"\r\n\r\n");
            string beginbatastr = sb.ToString();

            byte[] startbytes = Encoding.UTF8.GetBytes(beginbatastr);
            // The leading CRLF belongs to the closing delimiter, not to the file content, so the
            // uploaded bytes end exactly where the buffer ends.
            string endstr = $"\r\n--{boundary}--\r\n";
            byte[] endbytes = Encoding.UTF8.GetBytes(endstr);
            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(startbytes, 0, startbytes.Length);//前置
                ms.Write(bytes, 0, bytes.Length);//文件
                ms.Write(endbytes, 0, endbytes.Length);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// 使用application/json Post数据获取GetSessionId
        /// </summary>
        private HttpLib.HttpResponse GetSessionId(string postdata, string token)
        {
            BoxUrl.BoxUtilities boxutilit = new BoxUrl.BoxUtilities();
            // Session creation posts to the upload host, not the api host used for the other
            // calls.
            HttpLib.HttpReqNetClient reqclient = new HttpLib.HttpReqNetClient(boxutilit.UplargeFile(), "POST");
            reqclient.TimeOutSet(10000);
            reqclient.ContentType("application/json; charset=utf-8");
            reqclient.AddHead("Authorization", $"Bearer {token}");
            return reqclient.GetHttpResponse(postdata);
        }

        /// <summary>
        /// 大文件上传
        /// </summary>
        private HttpLib.HttpResponse UploadlargefileCommit(string postdata, string token, string url, string digest)
        {
            // Content-Length must be the UTF-8 byte count. Non-ASCII characters in the JSON make
            // this larger than postdata.Length.
            byte[] datableb = Encoding.UTF8.GetBytes(postdata);
            HttpLib.HttpReqNetClient reqclient = new HttpLib.HttpReqNetClient(url, "POST");
            // This header carries the whole-file digest, while each part carries its own digest of
            // its chunk.
            reqclient.AddHead("Digest", string.Format("sha={0}", digest));
            reqclient.AddHead("Authorization", $"Bearer {token}");
            reqclient.ContentLength(datableb.Length);
            reqclient.ContentType("application/json; charset=utf-8");
            return reqclient.GetHttpResponse(postdata);
        }

        /// <summary>
        /// sha1 and base64
        /// </summary>
        private string Hash(byte[] bytes)
        {
            // Returns the base64 of the 20-byte SHA-1 hash, as used after "sha=" in the Digest
            // headers.
            return Convert.ToBase64String(new SHA1Managed().ComputeHash(bytes));
        }
        #endregion
    }
}
