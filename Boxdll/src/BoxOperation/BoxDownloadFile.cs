/*
 * Downloads Box files through DownloadUtil, either one file into a target directory or one entry
 * of a folder download. Progress goes out through ProgressEvent and the outcome through
 * FinishedEvent. Both methods build a LoadEntity with the content URL, size, a 1 MiB chunk size,
 * task id and cancellation token, and they add a bearer Authorization header. Success or failure
 * is recorded on the FileInformation passed in. A missing token, a false result and a caught
 * exception all end in LoadStatus false, an error code and a false return rather than a thrown
 * error.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CloudObject;
using HttpLib;
using ToolHelper.FileNameTools;
using ToolHelper.SysLog;

namespace Boxdll.BoxOperation
{
    public sealed class BoxDownloadFile
    {
        /// <summary>
        /// Handed to DownloadUtil unchanged; the meaning of its four arguments is set by whatever
        /// DownloadUtil passes when it raises it.
        /// </summary>
        public event Action<double, long, double, string> ProgressEvent;

        /// <summary>
        /// Raised with the task id, the operation name "Download", and either the single
        /// FileInformation with a null list (file mode) or a null item with the accumulated list
        /// (folder mode).
        /// </summary>
        public event Action<string, string, FileInformation, List<FileInformation>> FinishedEvent;
        #region 单文件下载任务
        /// <summary>
        /// 发起下载请求
        /// </summary>
        /// <param name="t"></param>
        /// <param name="source"></param>
        /// <param name="targetPath"></param>
        /// <param name="taskId"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task<bool> DownloadFile<T>(T t, FileInformation source, string targetPath, string taskId, CancellationToken ct)
        {
            // A non-string or empty token fails before any file system work; the source is marked
            // with code "token" and FinishedEvent still fires, so listeners hear of every attempt.
            var access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("Box download file token is null");
                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";
                FinishedEvent?.Invoke(taskId, "Download", source, null);
                return false;
            }
            // The target directory is created on demand so the download has somewhere to write.
            if (!System.IO.Directory.Exists(targetPath))
            {
                System.IO.Directory.CreateDirectory(targetPath);
            }
            // savePath combines the directory with the name from GetValidFileName and is only
            // stored on source afterwards; DownloadUtil itself receives targetPath and the raw
            // FileName separately.
            var savePath = System.IO.Path.Combine(targetPath, FileNameTool.GetValidFileName(source.FileName));
            var url = GetDownloadUrl(source.FileId);
            // ChunkSize is 1024 * 1024 = 1,048,576 bytes.
            var loadEntity = new LoadEntity
            {
                Url = url,
                FileSize = source.FileSize,
                ChunkSize = 1024 * 1024,
                TaskId = taskId,
                CancelToken = ct
            };
            IDictionary<string, string> authHead = new Dictionary<string, string>();
            authHead.Add("Authorization", $"Bearer {access_token}");
            var httpDownload = new DownloadUtil();
            var errorCode = "";
            var errorMsg = "";
            try
            {
                // When DownloadUtil invokes this callback with a response, it copies the response
                // code and body into the locals and sets proceed.Proceed to false.
                var downloadResult = await httpDownload.DownloadFile(loadEntity, targetPath, source.FileName, authHead, ProgressEvent, (response, proceed) =>
                {
                    errorCode = response.ResponseCode;
                    errorMsg = response.ResponseBody;
                    proceed.Proceed = false;
                });
                if (downloadResult)
                {
                    source.FilePath = savePath;
                    source.LoadStatus = true;
                    FinishedEvent?.Invoke(taskId, "Download", source, null);
                }
                else
                {
                    source.LoadStatus = false;
                    // FilePath is set on failure as well, so listeners see where the file was to
                    // be written.
                    source.FilePath = savePath;
                    source.ErrorCode = "download result";
                    source.ErrorBody = "unknow";
                    FinishedEvent?.Invoke(taskId, "Download", source, null);

                }
                LogMessager.WriteInfo("Box downLoad end.");
                return downloadResult;
            }
            catch (Exception ex)
            {
                // Any exception thrown while awaiting the download is turned into a failed result
                // with code "exception" and the exception message, and execution falls through to
                // return false.
                LogMessager.WriteInfo("onedrive downLoad error : " + ex.StackTrace);
                source.LoadStatus = false;
                source.ErrorCode = "exception";
                source.ErrorBody = ex.Message;
                FinishedEvent?.Invoke(taskId, "Download", source, null);
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Handles one file of a folder download. source.FilePath must hold the local directory on
        /// entry and is replaced by the full save path on success. totalsize goes to DownloadUtil
        /// through LoadEntity and loadsize as a separate argument.
        /// </summary>
        public async Task<bool> DownloadFolder<T>(T t, FileInformation source, List<FileInformation> downloadList, long totalsize, long loadsize, string taskId, CancellationToken ct)
        {
            var access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("Box folder download token is null");
                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";
                // The entry is appended to downloadList in each branch, so the list handed to
                // FinishedEvent holds one record per handled file, whether it succeeded or failed.
                downloadList.Add(source);
                // FinishedEvent fires only for the entry marked LastFile; unless the caller sets
                // that flag on the final file, listeners never receive the folder result.
                if (source.LastFile)
                {
                    FinishedEvent?.Invoke(taskId, "Download", null, downloadList);
                }
                return false;
            }
            // Here the full path, directory plus name from GetValidFileName, is what DownLoadList
            // receives.
            var savePath = System.IO.Path.Combine(source.FilePath, FileNameTool.GetValidFileName(source.FileName));
            var url = GetDownloadUrl(source.FileId);
            var loadEntity = new LoadEntity
            {
                Url = url,
                FileSize = source.FileSize,
                ChunkSize = 1024 * 1024,
                TaskId = taskId,
                CancelToken = ct,
                Totalsize = totalsize
            };
            IDictionary<string, string> authHead = new Dictionary<string, string>();
            authHead.Add("Authorization", $"Bearer {access_token}");

            try
            {
                var httpDownload = new DownloadUtil();
                var errorCode = "";
                var errorMsg = "";
                var downloadResult = await httpDownload.DownLoadList(loadEntity, savePath, loadsize, authHead, ProgressEvent, (response, proceed) =>
                {
                    errorCode = response.ResponseCode;
                    errorMsg = response.ResponseBody;
                    proceed = false;
                });

                if (downloadResult)
                {
                    source.FilePath = savePath;
                    source.LoadStatus = true;
                    downloadList.Add(source);
                    if (source.LastFile)
                    {
                        FinishedEvent?.Invoke(taskId, "Download", null, downloadList);
                    }
                }
                else
                {
                    source.LoadStatus = false;
                    source.ErrorCode = "downloadresult";
                    source.ErrorBody = "unknow";
                    downloadList.Add(source);
                    if (source.LastFile)
                    {
                        FinishedEvent?.Invoke(taskId, "Download", null, downloadList);
                    }
                }
                return downloadResult;
            }
            catch (Exception ex)
            {
                source.LoadStatus = false;
                source.ErrorCode = "exception";
                source.ErrorBody = ex.Message;
                downloadList.Add(source);
                if(source.LastFile)
                {
                    FinishedEvent?.Invoke(taskId, "Download", null, downloadList);
                }
            }
            return false;
        }

        /// <summary>
        /// 获取下载下载的url
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public string GetDownloadUrl(string fileId)
        {
            // Box's file content endpoint for the given id, built here directly rather than
            // through BoxUtilities.
            return $@"https://api.box.com/2.0/files/{fileId}/content";
        }
    }
}
