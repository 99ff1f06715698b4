/*
 * Uploads local files to Google Drive through a resumable session. GetUploadUrl first POSTs the
 * file's name and parent as metadata, declaring its size, and takes the Location header as the
 * session address. UploadFileUtil then PUTs the file in chunks, each tagged with a Content-Range
 * header; a 308 reply lets it continue and an OK reply carries the stored file's metadata.
 * UpLoadFile reports its one file through FinishedEvent on every outcome, while UpLoadFilelists
 * appends each file's outcome to a caller-owned list and raises FinishedEvent with the whole list
 * only for the file marked LastFile. Progress from the uploader is relayed unchanged through
 * ProgressEvent.
 */
using CloudObject;
using HttpLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GoogleDrivedll.GoogleDriveUrl;
using GoogleDrivedll.GoogleDrivePostData;
using GoogleDrivedll.GoogleDriveModel;
using System.Threading.Tasks;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace GoogleDrivedll.GoogleDriveOperation
{
    /// <summary>
    /// Holds no state besides its two events; each call builds its own HTTP client and uploader, so
    /// concurrent uploads share only the event subscribers.
    /// </summary>
    public sealed class GoogleDriveUploadFile
    {
        /// <summary>
        /// 上传进度
        /// </summary>
        /// <param name="progress">当前上传大小</param>
        /// <param name="total">文件总大小</param>
        /// <param name="speed">当前速度</param>
        /// <param name="taskid">taskid</param>
        public event Action<double, long, double, string> ProgressEvent;

        /// <summary>
        /// 上传结果
        /// </summary>
        /// <param name="taskid">taskid</param>
        /// <param name="type">操作类型</param>
        /// <param name="file">文件信息</param>
        /// <param name="filelist">文件信息列表</param>
        public event Action<string, string, FileInformation, List<FileInformation>> FinishedEvent;

        /// <summary>
        /// 非断点续传
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="taskId"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task<bool> UpLoadFile<T>(T t, FileInformation source, string target, string taskId,CancellationToken ct)
        {
            // The token arrives as a generic T; any value that is not a string becomes null here
            // and takes the failure path below.
            string token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("googledrive upload token is null");

                // Failures are recorded on the caller's own FileInformation and that same object
                // is handed back through FinishedEvent, so subscribers read ErrorCode and
                // ErrorBody from it.
                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";

                if (FinishedEvent != null)
                {
                    FinishedEvent(taskId, "Upload", source, null);
                }

                return false;
            }
            // The target argument serves as the parent folder id in the session metadata.
            HttpResponse getNewDisk = this.GetUploadUrl(target,source.FileName, source.FileSize, token);

            if (getNewDisk != null)
            {
                if (getNewDisk.ResponseCode == "OK")
                {
                    // The response was requested with the Location header, and its body is used as
                    // the session URL that every chunk is PUT to.
                    string uploadurl = getNewDisk.ResponseBody;

                    // ChunkSize is 5120 * 1024 = 5,242,880 bytes, so a 12,582,912-byte file would
                    // be sent as two full chunks and a final 2,097,152-byte one.
                    UploadEntity uploadentity = new UploadEntity
                    {
                        FileSize = source.FileSize,
                        SourcePath = source.FilePath,
                        SourceName = source.FileName,
                        Method = "PUT",
                        TaskId = taskId,
                        ChunkSize = 5120 * 1024,
                        Url = uploadurl,
                        CancelToken = ct
                    };

                    IDictionary<string, string> dicheads = new Dictionary<string, string>();

                    // The bearer token is sent again on every chunk, not just on the session
                    // request.
                    dicheads.Add("Authorization", string.Format("Bearer {0}", token));

                    UploadFileUtil upload = new UploadFileUtil();

                    bool upLoadresult = false;

                    try
                    {
                        // The arguments that follow are: a hook that adds headers to each chunk
                        // request, a progress relay, 0, and a hook that judges each chunk's
                        // response.
                        upLoadresult = await upload.UploadFile(uploadentity, dicheads,
                        (httpreq, headinfo, filebuffer) =>
                        {
                            // The end offset is inclusive, hence the minus one: Offset 0 with
                            // BlockSize 5,242,880 and FileSize 16,511,140 gives "bytes
                            // 0-5242879/16511140".
                            string range = string.Format("bytes {0}-{1}/{2}",
                                headinfo.Offset,
                                headinfo.Offset + headinfo.BlockSize - 1,
                                headinfo.FileSize);


                            httpreq.AddHead("Content-Range", range);
                        },
                        //bytes 0-1/16511140
                        (progress, total, speed, taskid) =>
                        {
                            // The null-conditional call keeps the upload running when nobody
                            // listens for progress.
                            ProgressEvent?.Invoke(progress, total, speed, taskid);
                        }, 0, (response, proceed) =>
                        {
                            // 文件完成上传并且已经返回文件信息
                            // StatusCode == 200/"OK"
                            if (response.ResponseCode == "308")
                            {
                                // A 308 reply means the session still expects more bytes, so the
                                // uploader is told to send the next chunk.
                                proceed.Proceed = true;
                            }
                            else if (response.ResponseCode == "OK")
                            {
                                // The final OK reply's body is the stored file's metadata; it is
                                // mapped into a fresh FileInformation, and that object, not
                                // source, is what subscribers receive on success.
                                FileInformation fileinfo = new FileInformation();

                                GoogleFilesItem filereturninfo = SerializerHelper.DeserializeObject<GoogleFilesItem>(response.ResponseBody);

                                fileinfo.FileId = filereturninfo.id;

                                fileinfo.FileName = filereturninfo.name;

                                fileinfo.CreatedDateTime = filereturninfo.createdTime;

                                fileinfo.LastModifiedDateTime = filereturninfo.modifiedTime;

                                if (filereturninfo.parents != null)
                                {
                                    // Only the first parent id is kept when the file has several.
                                    fileinfo.ParentId = filereturninfo.parents.FirstOrDefault();
                                }

                                // The Drive folder mime type marks a folder, and its size is then
                                // not copied.
                                if (filereturninfo.mimeType.Equals("application/vnd.google-apps.folder"))
                                {
                                    fileinfo.IsFolder = true;
                                }
                                else
                                {
                                    fileinfo.FileSize = filereturninfo.size;
                                    fileinfo.IsFolder = false;
                                }

                                fileinfo.LoadStatus = true;

                                // The caller's object is also marked as loaded, even though the
                                // event carries the new one.
                                source.LoadStatus = true;

                                if (FinishedEvent != null)
                                {
                                    FinishedEvent(taskId, "Upload", fileinfo, null);
                                }
                            }
                            else
                            {
                                // Any other status code stops the upload, which makes the
                                // uploader's result false in the check below.
                                proceed.Proceed = false;
                            }
                        });

                        // A false result from the uploader is reported on source with a generic
                        // error code.
                        if (!upLoadresult)
                        {
                            source.LoadStatus = false;
                            source.ErrorCode = "uploadresult";
                            source.ErrorBody = "unknow";

                            if (FinishedEvent != null)
                            {
                                FinishedEvent(taskId, "Upload", source, null);
                            }
                        }

                        return upLoadresult;
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the uploader or from the response hook, such as a failed
                        // deserialization, are reported with their message and turned into a false
                        // result instead of being rethrown.
                        source.LoadStatus = false;
                        source.ErrorCode = "exception";
                        source.ErrorBody = ex.Message;

                        if (FinishedEvent != null)
                        {
                            FinishedEvent(taskId, "Upload", source, null);
                        }
                        return false;
                    }
                }
                else
                {
                    // The server's own status code and body are passed through, so subscribers can
                    // see why the session could not be opened.
                    source.LoadStatus = false;
                    source.ErrorCode = getNewDisk.ResponseCode;
                    source.ErrorBody = getNewDisk.ResponseBody;

                    if (FinishedEvent != null)
                    {
                        FinishedEvent(taskId, "Upload", source, null);
                    }

                    return false;
                }
            }
            else
            {
                // A null response from the session request is reported the same way as the other
                // failures, under the "uploadurl" code.
                source.LoadStatus = false;
                source.ErrorCode = "uploadurl";
                source.ErrorBody = "IsNullOrEmpty";

                if (FinishedEvent != null)
                {
                    FinishedEvent(taskId, "Upload", source, null);
                }

                return false;
            }
        }

        /// <summary>
        /// 非断点续传
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="source"></param>
        /// <param name="uploadlist"></param>
        /// <param name="totalsize"></param>
        /// <param name="loadsize"></param>
        /// <param name="taskId"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task<bool> UpLoadFilelists<T>(T t, FileInformation source, List<FileInformation> uploadlist, long totalsize, long loadsize, string taskId, CancellationToken ct)
        {
            // Uploads one file of a batch; the caller supplies the shared result list, the batch's
            // total size and the bytes already loaded.
            LogMessager.WriteInfo("googledrive upload start");

            string token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("googledrive upload token is null");

                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";

                // Every outcome, good or bad, is appended to the shared list so the final event
                // can report the whole batch.
                uploadlist.Add(source);

                // Only the file flagged LastFile raises FinishedEvent, with the full list and a
                // null single file; earlier files only append their result.
                if (source.LastFile)
                {
                    if (FinishedEvent != null)
                    {
                        FinishedEvent(taskId, "Upload", null, uploadlist);
                    }
                }
                return false;
            }

            // Unlike UpLoadFile, the parent folder comes from source.ParentId rather than from a
            // separate argument.
            HttpResponse getNewDisk = this.GetUploadUrl(source.ParentId, source.FileName, source.FileSize, token);

            if (getNewDisk != null)
            {
                if (getNewDisk.ResponseCode == "OK")
                {
                    string uploadurl = getNewDisk.ResponseBody;
                    // Chunks here are 2048 * 1024 = 2,097,152 bytes, and the batch total is
                    // forwarded so the uploader receives it along with loadsize.
                    UploadEntity uploadentity = new UploadEntity
                    {
                        FileSize = source.FileSize,
                        SourcePath = source.FilePath,
                        SourceName = source.FileName,
                        Method = "PUT",
                        TaskId = taskId,
                        ChunkSize = 2048 * 1024,
                        Url = uploadurl,
                        CancelToken = ct,
                        Totalsize = totalsize
                    };

                    IDictionary<string, string> dicheads = new Dictionary<string, string>();
                    dicheads.Add("Authorization", string.Format("Bearer {0}", token));
                    UploadFileUtil upload = new UploadFileUtil();
                    try
                    {
                        // Same callback sequence as in UpLoadFile, with loadsize passed straight
                        // through to the uploader.
                        bool uploadresult = await upload.UploadFilelist(uploadentity, dicheads, loadsize,
                        (httpreq, headinfo, filebuffer) =>
                        {
                            string range = string.Format("bytes {0}-{1}/{2}",
                           headinfo.Offset,
                           headinfo.Offset + headinfo.BlockSize - 1,
                           headinfo.FileSize);
                            httpreq.AddHead("Content-Range", range);
                        },
                        (progress, total, speed, taskid) =>
                        {
                            ProgressEvent?.Invoke(progress, total, speed, taskid);
                        }, 0, (response, proceed) =>
                        {
                            // 文件完成上传并且已经返回文件信息
                            // StatusCode == 200/"OK"
                            if (response.ResponseCode == "308")
                            {
                                proceed.Proceed = true;
                            }
                            else if (response.ResponseCode == "OK")
                            {
                                FileInformation fileinfo = new FileInformation();

                                GoogleFilesItem filereturninfo = SerializerHelper.DeserializeObject<GoogleFilesItem>(response.ResponseBody);

                                fileinfo.FileId = filereturninfo.id;

                                fileinfo.FileName = filereturninfo.name;

                                fileinfo.CreatedDateTime = filereturninfo.createdTime;

                                fileinfo.LastModifiedDateTime = filereturninfo.modifiedTime;

                                if (filereturninfo.parents != null)
                                {
                                    fileinfo.ParentId = filereturninfo.parents.FirstOrDefault();
                                }

                                if (filereturninfo.mimeType.Equals("application/vnd.google-apps.folder"))
                                {
                                    fileinfo.IsFolder = true;
                                }
                                else
                                {
                                    fileinfo.FileSize = filereturninfo.size;
                                    fileinfo.IsFolder = false;
                                }

                                // On success the caller's source object, not the parsed entry, is
                                // what goes into the list.
                                source.LoadStatus = true;

                                uploadlist.Add(source);
                                if (source.LastFile)
                                {
                                    if (FinishedEvent != null)
                                    {
                                        FinishedEvent(taskId, "Upload", null, uploadlist);
                                    }
                                }
                            }
                            else
                            {
                                proceed.Proceed = false;
                            }
                        });

                        // A false result adds the file to the list with a generic error and, if it
                        // is the last file, flushes the list.
                        if (!uploadresult)
                        {
                            source.LoadStatus = false;
                            source.ErrorCode = "uploadresult";
                            source.ErrorBody = "unknow";

                            uploadlist.Add(source);
                            if (source.LastFile)
                            {
                                if (FinishedEvent != null)
                                {
                                    FinishedEvent(taskId, "Upload", null, uploadlist);
                                }
                            }
                        }

                        return uploadresult;
                    }
                    catch (Exception ex)
                    {
                        // After an exception control falls through to the final return false, so
                        // the caller still receives a result.
                        source.LoadStatus = false;
                        source.ErrorCode = "exception";
                        source.ErrorBody = ex.Message;

                        uploadlist.Add(source);
                        if (source.LastFile)
                        {
                            if (FinishedEvent != null)
                            {
                                FinishedEvent(taskId, "Upload", null, uploadlist);
                            }
                        }
                    }
                }
                else
                {
                    // Session failures are logged with the server's body before being recorded on
                    // the file.
                    LogMessager.WriteInfo("Googledrive upload error : " + getNewDisk.ResponseBody);

                    source.LoadStatus = false;
                    source.ErrorCode = getNewDisk.ResponseCode;
                    source.ErrorBody = getNewDisk.ResponseBody;

                    uploadlist.Add(source);
                    if (source.LastFile)
                    {
                        if (FinishedEvent != null)
                        {
                            FinishedEvent(taskId, "Upload", null, uploadlist);
                        }
                    }
                }
            }
            else
            {
                source.LoadStatus = false;
                source.ErrorCode = "uploadurl";
                source.ErrorBody = "IsNullOrEmpty";

                uploadlist.Add(source);
                if (source.LastFile)
                {
                    if (FinishedEvent != null)
                    {
                        FinishedEvent(taskId, "Upload", null, uploadlist);
                    }
                }
            }

            // The exception, session and null-response failure paths end here with false; only the
            // uploader's own result is returned earlier.
            return false;
        }

        /// <summary>
        /// 获取上传URL
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="fileName"></param>
        /// <param name="fileLength"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        private HttpResponse GetUploadUrl(string parentId, string fileName, long fileLength, string token)
        {
            // Opens the resumable session: the JSON body from UploadData names the file and
            // parent, and the two X-Upload headers declare the byte type and the length that the
            // chunk uploads must then send.
            GoogleDriveUtilities drive = new GoogleDriveUtilities();
            string url = drive.UploadUrl();

            GoogleDrivePD pd = new GoogleDrivePD();
            string posturlcontent = pd.UploadData(parentId, fileName);


            HttpReqNetClient netClient = new HttpReqNetClient(url, "POST");
            // The 10000 ms limit applies only to this session request, not to the chunk uploads.
            netClient.TimeOutSet(10000);
            netClient.ContentType("application/json; charset=utf-8");

            netClient.AddHead("X-Upload-Content-Type", "application/octet-stream");
            // The declared length is the full file size, which must agree with the total in every
            // chunk's Content-Range.
            netClient.AddHead("X-Upload-Content-Length", fileLength.ToString());
            netClient.AddHead("Authorization", string.Format("Bearer {0}", token));

            // The Location header is requested rather than the body, since the session address is
            // expected there.
            return netClient.GetHttpResponseHead("Location", posturlcontent);
        }
    }
}
