using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CloudObject;
using HttpLib;
using OneDrive.OneDriveUrl;
using ToolHelper.FileNameTools;
using ToolHelper.SysLog;

namespace OneDrive.OneDriveOperation
{
    /// <summary>
    /// Results are reported through FinishedEvent. Every path sets LoadStatus, and
    /// ErrorCode/ErrorBody on failure, before raising it.
    /// </summary>
    public sealed class OneDriveFileLoad
    {
        public event Action<double, long, double, string> ProgressEvent;

        public event Action<string, string, FileInformation, List<FileInformation>> FinishedEvent;

        /// <summary>
        /// 下载文件到目标文件夹
        /// </summary>
        public async Task<bool> DownloadFile<T>(T t, FileInformation source, string targetPath, string taskId, CancellationToken ct)
        {
            var token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("Onedrive download file token is null");
                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";
                FinishedEvent?.Invoke(taskId, "Download", source, null);
                return false;
            }
            // CreateDirectory also creates any missing parent folders.
            if (!System.IO.Directory.Exists(targetPath))
            {
                System.IO.Directory.CreateDirectory(targetPath);
            }
            // This is the sanitized local path. FilePath is set to it only when the download
            // succeeds.
            var savePath = System.IO.Path.Combine(targetPath, FileNameTool.GetValidFileName(source.FileName));
            // 3276800 bytes (3200 KiB) per ranged request.
            var loadEntity = new LoadEntity
            {
                Url = new OneDriveUtilities().DownloadUrl(source.FileId),
                FileSize = source.FileSize,
                ChunkSize = 3276800,
                TaskId = taskId,
                CancelToken = ct
            };
            IDictionary<string, string> authHead = new Dictionary<string, string>();
            authHead.Add("Authorization", string.Format("Bearer {0}", token));
            // These defaults stay when the transfer returns false without the error callback
            // running.
            var errorCode = "downloadresult";
            var errorMsg = "unknow";
            try
            {
                // The callback keeps the failing response as the error and stops the transfer by
                // clearing Proceed.
                var downloadResult = await new DownloadUtil().DownloadFile(loadEntity, targetPath, source.FileName, authHead, ProgressEvent, (response, proceed) =>
                {
                    errorCode = response.ResponseCode;
                    errorMsg = response.ResponseBody;
                    proceed.Proceed = false;
                });
                source.LoadStatus = downloadResult;
                if (downloadResult)
                {
                    source.FilePath = savePath;
                }
                else
                {
                    source.ErrorCode = errorCode;
                    source.ErrorBody = errorMsg;
                }
                FinishedEvent?.Invoke(taskId, "Download", source, null);
                return downloadResult;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Onedrive download file error : " + ex.Message);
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
        public async Task<bool> DownloadFolder<T>(T t, FileInformation source, List<FileInformation> downloadList, long totalsize, long loadsize, string taskId, CancellationToken ct)
        {
            var token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("Onedrive download folder token is null");
                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";
                FolderFinished(source, downloadList, taskId);
                return false;
            }
            var savePath = System.IO.Path.Combine(source.FilePath, FileNameTool.GetValidFileName(source.FileName));
            var loadEntity = new LoadEntity
            {
                Url = new OneDriveUtilities().DownloadUrl(source.FileId),
                FileSize = source.FileSize,
                ChunkSize = 3276800,
                TaskId = taskId,
                CancelToken = ct,
                Totalsize = totalsize
            };
            IDictionary<string, string> authHead = new Dictionary<string, string>();
            authHead.Add("Authorization", string.Format("Bearer {0}", token));
            var errorCode = "downloadresult";
            var errorMsg = "unknow";
            try
            {
                // This callback only records the error and leaves Proceed unchanged.
                var downloadResult = await new DownloadUtil().DownLoadList(loadEntity, savePath, loadsize, authHead, ProgressEvent, (response, proceed) =>
                {
                    errorCode = response.ResponseCode;
                    errorMsg = response.ResponseBody;
                });
                source.LoadStatus = downloadResult;
                if (downloadResult)
                {
                    source.FilePath = savePath;
                }
                else
                {
                    source.ErrorCode = errorCode;
                    source.ErrorBody = errorMsg;
                }
                FolderFinished(source, downloadList, taskId);
                return downloadResult;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Onedrive download folder error : " + ex.Message);
                source.LoadStatus = false;
                source.ErrorCode = "exception";
                source.ErrorBody = ex.Message;
                FolderFinished(source, downloadList, taskId);
            }
            return false;
        }

        /// <summary>
        /// downloadList is shared by the files of one folder task. Each file is added once, success
        /// or not, and the whole list is raised only for the file flagged LastFile.
        /// </summary>
        private void FolderFinished(FileInformation source, List<FileInformation> downloadList, string taskId)
        {
            downloadList.Add(source);
            if (source.LastFile)
            {
                FinishedEvent?.Invoke(taskId, "Download", null, downloadList);
            }
        }
    }
}
