using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CloudObject;
using GoogleDrivedll.GoogleDriveUrl;
using HttpLib;
using ToolHelper.FileNameTools;
using ToolHelper.SysLog;

namespace GoogleDrivedll.GoogleDriveOperation
{
    /// <summary>
    /// google drive 下载文件
    /// </summary>
    public sealed class GoogleDriveDownloadFile
    {
        /// <summary>
        /// 下载进度 (进度, 总大小, 速度, taskid)
        /// </summary>
        public event Action<double, long, double, string> ProgressEvent;

        /// <summary>
        /// 下载结果 (taskid, 操作类型, 文件信息, 文件信息列表)
        /// </summary>
        public event Action<string, string, FileInformation, List<FileInformation>> FinishedEvent;

        /// <summary>
        /// 下载单个文件到目标文件夹
        /// </summary>
        /// <param name="t"></param>
        /// <param name="source"></param>
        /// <param name="targetPath"></param>
        /// <param name="taskId"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task<bool> DownloadFile<T>(T t, FileInformation source, string targetPath, string taskId, CancellationToken ct)
        {
            // With no token the file is marked failed and FinishedEvent still fires, so listeners
            // get one result per call.
            string access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("google drive download file token is null");
                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";
                FinishedEvent?.Invoke(taskId, "Download", source, null);
                return false;
            }
            if (!System.IO.Directory.Exists(targetPath))
            {
                System.IO.Directory.CreateDirectory(targetPath);
            }
            // FilePath is reported as this path, built from the sanitized file name.
            string savePath = System.IO.Path.Combine(targetPath, FileNameTool.GetValidFileName(source.FileName));
            // Chunks are 1 MiB (1024 * 1024 = 1,048,576 bytes).
            LoadEntity loadEntity = new LoadEntity
            {
                Url = new GoogleDriveUtilities().DownloadUrl(source.FileId),
                FileSize = source.FileSize,
                ChunkSize = 1024 * 1024,
                TaskId = taskId,
                CancelToken = ct
            };
            // The Bearer token is sent as a header to the download URL.
            IDictionary<string, string> authHead = new Dictionary<string, string>();
            authHead.Add("Authorization", string.Format("Bearer {0}", access_token));
            try
            {
                DownloadUtil httpDownload = new DownloadUtil();
                string errorCode = "";
                string errorMsg = "";
                // On an error response, its code and body are kept for the file's error fields and
                // Proceed is set to false.
                bool downloadResult = await httpDownload.DownloadFile(loadEntity, targetPath, source.FileName, authHead, ProgressEvent, (response, proceed) =>
                {
                    errorCode = response.ResponseCode;
                    errorMsg = response.ResponseBody;
                    proceed.Proceed = false;
                });
                // FilePath is set even when the download fails.
                source.FilePath = savePath;
                source.LoadStatus = downloadResult;
                if (!downloadResult)
                {
                    source.ErrorCode = errorCode;
                    source.ErrorBody = errorMsg;
                }
                FinishedEvent?.Invoke(taskId, "Download", source, null);
                return downloadResult;
            }
            catch (Exception ex)
            {
                // An exception becomes a failed result with code "exception". FinishedEvent still
                // fires and the method returns false.
                LogMessager.WriteInfo("google drive downLoad error : " + ex.StackTrace);
                source.LoadStatus = false;
                source.ErrorCode = "exception";
                source.ErrorBody = ex.Message;
                FinishedEvent?.Invoke(taskId, "Download", source, null);
            }
            return false;
        }

        /// <summary>
        /// 下载文件夹中的一个文件到 source.FilePath，最后一个文件完成时回调整个列表
        /// </summary>
        /// <param name="t"></param>
        /// <param name="source"></param>
        /// <param name="downloadList"></param>
        /// <param name="totalsize"></param>
        /// <param name="loadsize"></param>
        /// <param name="taskId"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task<bool> DownloadFolder<T>(T t, FileInformation source, List<FileInformation> downloadList, long totalsize, long loadsize, string taskId, CancellationToken ct)
        {
            // For folders, source.FilePath comes in as the destination folder. It is replaced by
            // the full file path only on success.
            string access_token = t as string;
            bool downloadResult = false;
            // A missing token does not return early: the file is still added to the list, so the
            // last file can still report the whole batch.
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("google drive folder download token is null");
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";
            }
            else
            {
                string savePath = System.IO.Path.Combine(source.FilePath, FileNameTool.GetValidFileName(source.FileName));
                // Totalsize and loadsize are passed along with this file's own size.
                LoadEntity loadEntity = new LoadEntity
                {
                    Url = new GoogleDriveUtilities().DownloadUrl(source.FileId),
                    FileSize = source.FileSize,
                    ChunkSize = 1024 * 1024,
                    TaskId = taskId,
                    CancelToken = ct,
                    Totalsize = totalsize
                };
                IDictionary<string, string> authHead = new Dictionary<string, string>();
                authHead.Add("Authorization", string.Format("Bearer {0}", access_token));
                try
                {
                    DownloadUtil httpDownload = new DownloadUtil();
                    // These defaults stand when the download fails without calling the error
                    // callback.
                    string errorCode = "downloadresult";
                    string errorMsg = "unknow";
                    // Unlike the single-file download, Proceed is left unchanged here.
                    downloadResult = await httpDownload.DownLoadList(loadEntity, savePath, loadsize, authHead, ProgressEvent, (response, proceed) =>
                    {
                        errorCode = response.ResponseCode;
                        errorMsg = response.ResponseBody;
                    });
                    if (downloadResult)
                    {
                        source.FilePath = savePath;
                    }
                    else
                    {
                        source.ErrorCode = errorCode;
                        source.ErrorBody = errorMsg;
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("google drive folder downLoad error : " + ex.StackTrace);
                    source.ErrorCode = "exception";
                    source.ErrorBody = ex.Message;
                }
            }
            // Every file is appended, failed or not, so downloadList holds one entry per attempted
            // file.
            source.LoadStatus = downloadResult;
            downloadList.Add(source);
            // FinishedEvent fires once, on the file flagged LastFile, with the whole list and a
            // null single file. If no file has that flag, no result is raised.
            if (source.LastFile)
            {
                FinishedEvent?.Invoke(taskId, "Download", null, downloadList);
            }
            return downloadResult;
        }
    }
}
