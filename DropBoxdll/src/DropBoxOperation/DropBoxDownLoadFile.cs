/*
 * Downloads Dropbox content to local disk through DownloadUtil, one call per file. DownloadFile
 * handles a single file and reports it alone through FinishedEvent. DownloadFolder handles one
 * file of a folder batch: it appends that file to a shared result list on every exit path and
 * raises FinishedEvent with the whole list only when the file carries LastFile. Both build the
 * same request, a LoadEntity for the content download URL plus Authorization and Dropbox-API-Arg
 * headers, and hand ProgressEvent straight to DownloadUtil. Results are written back onto the
 * passed FileInformation.
 */
using CloudObject;
using HttpLib;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ToolHelper.Common;
using ToolHelper.FileNameTools;
using ToolHelper.Serializa;
using ToolHelper.SysLog;
using DropBoxdll.DropboxUrl;

namespace DropBoxdll.DropBoxOperation
{
    /// <summary>
    /// Dropbox download a file
    /// </summary>
    public sealed class DropBoxDownLoadFile
    {
        // Delegate -> invoked to synchronize the UI interface thread
        public event Action<double, long, double, string> ProgressEvent;
        /// <summary>
        /// Arguments are the task id, the label "Download", and then either the single file with a
        /// null list (DownloadFile) or null with the accumulated list (DownloadFolder).
        /// </summary>
        public event Action<string, string, FileInformation, List<FileInformation>> FinishedEvent;

        /// <summary>
        /// Drop file
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public async Task<bool> DownloadFile<T>(T t, FileInformation source, string targetPath, string taskId, CancellationToken ct)
        {
            // An empty target path returns false without raising FinishedEvent, unlike the later
            // failures.
            if (string.IsNullOrEmpty(targetPath))
            {
                LogMessager.WriteInfo("Dropbox download target path is null");
                return false;
            }
            string accessToken = t as string;
            if (string.IsNullOrEmpty(accessToken))
            {
                LogMessager.WriteInfo("Dropbox download token is null");
                // A missing token is reported through FinishedEvent with ErrorCode "token".
                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";
                FinishedEvent?.Invoke(taskId, "Download", source, null);
                return false;
            }
            // The target folder is created on demand so the download has somewhere to write.
            if (!global::System.IO.Directory.Exists(targetPath))
            {
                global::System.IO.Directory.CreateDirectory(targetPath);
            }
            // savePath is only recorded into FilePath on success; DownloadUtil receives targetPath
            // and the unmodified FileName separately.
            string savePath = global::System.IO.Path.Combine(targetPath, FileNameTool.GetValidFileName(source.FileName));
            DropboxUtilities utilities = new DropboxUtilities();
            var url = utilities.DownloadUrl();
            #region 加载参数
            LoadEntity loadEntity = new LoadEntity()
            {
                Url = url,
                FileSize = source.FileSize,
                ChunkSize = 3276800,
                TaskId = taskId,
                CancelToken = ct
            };
            // Each call gets a fresh header dictionary; Dropbox-API-Arg is added only once the
            // source path is known.
            global::System.Collections.Generic.IDictionary<string, string> dicHead = new Dictionary<string, string>();
            dicHead.Add("Authorization", string.Format("Bearer {0}", accessToken));
            string dropboxSourcePath = "";
            #endregion
            try
            {
                // An empty FileId skips the download and is reported with ErrorCode "fileId".
                if (!string.IsNullOrEmpty(source.FileId))
                {
                    // A FileId ending in a slash or backslash gets a leading "/" added; any other
                    // id is used as is.
                    if (source.FileId.EndsWith("/") || source.FileId.EndsWith("\\"))
                    {
                        dropboxSourcePath = "/" + source.FileId;
                    }
                    else
                    {
                        dropboxSourcePath = source.FileId;
                    }
                    StringBuilder dropboxSourcePathUnicode = new StringBuilder();
                    if (!string.IsNullOrEmpty(dropboxSourcePath))
                    {
                        dropboxSourcePathUnicode.Append(CommonTools.ZHToUnicode(dropboxSourcePath));
                    }
                    // The path travels in the Dropbox-API-Arg header as hand-built JSON, for
                    // example { "path":"/docs/a.txt"}, after passing through
                    // CommonTools.ZHToUnicode.
                    string head_parm = "{ \"path\":\"" + dropboxSourcePathUnicode.ToString() + "\"}";
                    dicHead.Add("Dropbox-API-Arg", head_parm);
                    DownloadUtil dl = new DownloadUtil();
                    string errorCode = "";
                    string errorMsg = "";
                    // The error callback keeps the failing response's code and body for the
                    // failure branch and sets Proceed to false on its second argument.
                    bool IsResult = await dl.DownloadFile(loadEntity, targetPath, source.FileName, dicHead, ProgressEvent, (x, y) =>
                    {
                        errorCode = x.ResponseCode;
                        errorMsg = x.ResponseBody;
                        y.Proceed = false;
                    });

                    if (IsResult)
                    {
                        source.FilePath = savePath;
                        source.LoadStatus = true;
                        FinishedEvent?.Invoke(taskId, "Download", source, null);
                    }
                    else
                    {
                        // If the callback never ran, ErrorCode and ErrorBody end up as empty
                        // strings.
                        source.LoadStatus = false;
                        source.ErrorCode = errorCode;
                        source.ErrorBody = errorMsg;
                        FinishedEvent?.Invoke(taskId, "Download", source, null);
                    }
                    return IsResult;
                }
                else
                {
                    LogMessager.WriteInfo("dropBox downLoad file :" + dropboxSourcePath);
                    source.LoadStatus = false;
                    source.ErrorCode = "fileId";
                    source.ErrorBody = "IsNullOrEmpty";
                    FinishedEvent?.Invoke(taskId, "Download", source, null);
                }
            }
            catch (Exception ex)
            {
                // The failure is logged, recorded on source and announced through FinishedEvent,
                // then rethrown, so callers get both the event and the exception.
                LogMessager.WriteInfo("dropBox downLoad file error :" + ex.Message);
                source.LoadStatus = false;
                source.ErrorCode = "exception";
                source.ErrorBody = ex.Message;
                FinishedEvent?.Invoke(taskId, "Download", source, null);
                throw;
            }
            // Reached only from the empty-FileId branch.
            return false;
        }

        /// <summary>
        /// Drop file
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public async Task<bool> DownloadFolder<T>(T t, FileInformation source, List<FileInformation> downloadList, long totalsize, long loadsize, string taskId, CancellationToken ct)
        {
            string accessToken = t as string;
            if (string.IsNullOrEmpty(accessToken))
            {
                LogMessager.WriteInfo("Dropbox download folder token is null");
                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";
                // Even a missing token adds source to downloadList, so the list keeps one entry
                // per attempted file.
                downloadList.Add(source);
                if (source.LastFile)
                {
                    FinishedEvent?.Invoke(taskId, "Download", null, downloadList);
                }
                return false;
            }
            // The destination folder comes from source.FilePath and is not created here. On
            // success, FilePath is replaced by the full savePath; for example, "C:\dl" with
            // "a.txt" becomes "C:\dl\a.txt".
            string savePath = global::System.IO.Path.Combine(source.FilePath, FileNameTool.GetValidFileName(source.FileName));
            DropboxUtilities utilities = new DropboxUtilities();
            var url = utilities.DownloadUrl();
            #region 加载参数
            // Unlike the single-file entity, this one also sets Totalsize from the batch total;
            // loadsize is passed to DownLoadList separately.
            LoadEntity loadEntity = new LoadEntity()
            {
                Url = url,
                FileSize = source.FileSize,
                ChunkSize = 3276800,
                TaskId = taskId,
                CancelToken = ct,
                Totalsize = totalsize
            };
            global::System.Collections.Generic.IDictionary<string, string> dicHead = new Dictionary<string, string>();
            dicHead.Add("Authorization", string.Format("Bearer {0}", accessToken));
            string dropboxSourcePath = "";
            #endregion
            try
            {
                if (!string.IsNullOrEmpty(source.FileId))
                {
                    if (source.FileId.EndsWith("/") || source.FileId.EndsWith("\\"))
                    {
                        dropboxSourcePath = "/" + source.FileId;
                    }
                    else
                    {
                        dropboxSourcePath = source.FileId;
                    }
                    StringBuilder dropboxSourcePathUnicode = new StringBuilder();
                    if (!string.IsNullOrEmpty(dropboxSourcePath))
                    {
                        dropboxSourcePathUnicode.Append(CommonTools.ZHToUnicode(dropboxSourcePath));
                    }
                    string head_parm = "{ \"path\":\"" + dropboxSourcePathUnicode.ToString() + "\"}";
                    dicHead.Add("Dropbox-API-Arg", head_parm);
                    DownloadUtil dl = new DownloadUtil();
                    string errorCode = "";
                    string errorMsg = "";
                    // The callback here only captures code and message into locals; the failure
                    // branch below records fixed values instead.
                    bool IsResult = await dl.DownLoadList(loadEntity, savePath, loadsize, dicHead, ProgressEvent, (x, y) =>
                    {
                        errorCode = x.ResponseCode;
                        errorMsg = x.ResponseBody;
                        y = false;
                    });
                    if (IsResult)
                    {
                        source.FilePath = savePath;
                        source.LoadStatus = true;
                        downloadList.Add(source);
                        // Only the call whose source has LastFile set publishes the list. The
                        // earlier files of the batch must therefore have finished first for the
                        // published list to be complete.
                        if (source.LastFile)
                        {
                            FinishedEvent?.Invoke(taskId, "Download", null, downloadList);
                        }
                    }
                    else
                    {
                        source.LoadStatus = false;
                        // Failures are tagged "downloadresult" and "unknow" whatever the server
                        // returned.
                        source.ErrorCode = "downloadresult";
                        source.ErrorBody = "unknow";
                        downloadList.Add(source);
                        if (source.LastFile)
                        {
                            FinishedEvent?.Invoke(taskId, "Download", null, downloadList);
                        }
                    }
                    return IsResult;
                }
                else
                {
                    LogMessager.WriteInfo("dropBox downLoad file :" + dropboxSourcePath);
                    source.LoadStatus = false;
                    source.ErrorCode = "fileid";
                    source.ErrorBody = "IsNullOrEmpty";
                    downloadList.Add(source);
                    if (source.LastFile)
                    {
                        FinishedEvent?.Invoke(taskId, "Download", null, downloadList);
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike DownloadFile, the exception is swallowed after being recorded, and the
                // method returns false.
                LogMessager.WriteInfo("dropBox downLoad file error :" + ex.Message);
                source.LoadStatus = false;
                source.ErrorCode = "exception";
                source.ErrorBody = ex.Message;
                downloadList.Add(source);
                if (source.LastFile)
                {
                    FinishedEvent?.Invoke(taskId, "Download", null, downloadList);
                }
            }
            return false;
        }

    }
}
