using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using HttpLib;
using PClouddll.PCloudModel;
using ToolHelper.FileNameTools;
using ToolHelper.Serializa;
using ToolHelper.SysLog;
using CloudObject;

namespace PClouddll.PCloudOperation
{
    /// <summary>
    /// PcloudFinishedEvent carries the task id, the operation name "Download", a single file or
    /// null, and a list or null. PcloudProgressEvent is passed straight to DownloadUtil, so its
    /// four values come from that helper.
    /// </summary>
    public sealed class PCloudFileLoad
    {
        //加载完成事件
        public event Action<string, string, FileInformation, List<FileInformation>> PcloudFinishedEvent;
        //加载进度
        public event Action<double, long, double, string> PcloudProgressEvent;
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="source">文件信息</param>
        /// <param name="targetPath">保存路径</param>
        /// <param name="taskId">任务Id</param>
        /// <param name="ct">下载取消令牌</param>
        /// <returns></returns>
        public async Task<bool> DownloadFile<T>(T t, FileInformation source, string targetPath, string taskId, CancellationToken ct)
        {
            // When the token is missing, the file is marked failed with code "token" and the
            // finished event still fires, so listeners hear about every attempt.
            string token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("PCloud : token is null.");
                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";
                PcloudFinishedEvent?.Invoke(taskId, "Download", source, null);
                return false;
            }
            // Creates the target folder if it is absent; Directory.CreateDirectory also creates
            // any missing parent folders.
            if (!System.IO.Directory.Exists(targetPath))
            {
                System.IO.Directory.CreateDirectory(targetPath);
            }
            string savePath = System.IO.Path.Combine(targetPath, FileNameTool.GetValidFileName(source.FileName));
            // An empty string from GetDownLoadUrl stands for every link failure: no response, a
            // non-zero result, missing hosts or a parse exception.
            string url = GetDownLoadUrl(source.FileId, token);
            if (string.IsNullOrEmpty(url))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("PCloud : download url is null.");
                source.LoadStatus = false;
                source.ErrorCode = "url";
                source.ErrorBody = "IsNullOrEmpty";
                PcloudFinishedEvent?.Invoke(taskId, "Download", source, null);
                return false;
            }
            // ChunkSize is 5 * 1024 * 1024 = 5,242,880 bytes, and FileSize is taken from source.
            LoadEntity filePara = new LoadEntity()
            {
                Url = url,
                FileSize = source.FileSize,
                ChunkSize = 5 * 1024 * 1024,
                TaskId = taskId,
                CancelToken = ct,
            };
            DownloadUtil loadUtil = new DownloadUtil();
            var errorCode = "";
            var errorMsg = "";
            try
            {
                // The error callback copies the response code and body into the locals above and
                // sets Proceed to false; the failure branch then stores those locals on source.
                var isLoad = await loadUtil.DownloadFile(filePara, targetPath, source.FileName, null, PcloudProgressEvent, (response, proceed) =>
                {
                    errorCode = response.ResponseCode;
                    errorMsg = response.ResponseBody;
                    proceed.Proceed = false;
                });
                if (isLoad)
                {
                    source.FilePath = savePath;
                    source.LoadStatus = true;
                    PcloudFinishedEvent?.Invoke(taskId, "Download", source, null);
                }
                else
                {
                    source.LoadStatus = false;
                    source.ErrorCode = errorCode;
                    source.ErrorBody = errorMsg;
                    PcloudFinishedEvent?.Invoke(taskId, "Download", source, null);
                }
                // Only the catch path falls through to the final return false.
                return isLoad;
            }
            catch (Exception e)
            {
                LogMessager.WriteInfo("Pcloud downLoad error." + e.StackTrace);
                source.LoadStatus = false;
                source.ErrorCode = "download_exception";
                source.ErrorBody = e.Message;
                PcloudFinishedEvent?.Invoke(taskId, "Download", source, null);
            }
            return false;

        }

        /// <summary>
        /// 文件夹下载
        /// </summary>
        /// <param name="source"></param>
        /// <param name="taskId"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task<bool> DownloadFolder<T>(T t, FileInformation source,List<FileInformation> downloadList,long totalsize, long loadsize, string taskId, CancellationToken ct)
        {
            LogMessager.WriteInfo("Onedrive downLoad Start.");
            string token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("Onedrive : token is null.");
                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";
                // Every outcome is added to downloadList, so the caller's list grows by one entry
                // per call. The list event fires only for the entry flagged LastFile and passes
                // null in place of the single file.
                downloadList.Add(source);
                if (source.LastFile)
                {
                    PcloudFinishedEvent?.Invoke(taskId, "Download", null, downloadList);
                }
                return false;
            }
            // Unlike DownloadFile, the destination folder comes from source.FilePath and is not
            // created here, and DownLoadList receives the full file path.
            string savePath = System.IO.Path.Combine(source.FilePath, FileNameTool.GetValidFileName(source.FileName));
            string url = GetDownLoadUrl(source.FileId, token);
            if (string.IsNullOrEmpty(url))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("PCloud : download url is null.");
                source.LoadStatus = false;
                source.ErrorCode = "url";
                source.ErrorBody = "IsNullOrEmpty";
                downloadList.Add(source);
                if (source.LastFile)
                {
                    PcloudFinishedEvent?.Invoke(taskId, "Download", null, downloadList);
                }
                return false;
            }
            // Totalsize is the size of the whole batch and loadsize the bytes already done before
            // this file; both go to the helper together with this file's own FileSize.
            LoadEntity filePara = new LoadEntity()
            {
                Url = url,
                FileSize = source.FileSize,
                ChunkSize = 5 * 1024 * 1024,
                TaskId = taskId,
                CancelToken = ct,
                Totalsize = totalsize
            };
            DownloadUtil loadUtil = new DownloadUtil();
            var errorCode = "";
            var errorMsg = "";
            try
            {
                var isLoad = await loadUtil.DownLoadList(filePara, savePath, loadsize,null, PcloudProgressEvent, (response, proceed) =>
                {
                    errorCode = response.ResponseCode;
                    errorMsg = response.ResponseBody;
                    proceed = false;
                });
                if (isLoad)
                {
                    // On success FilePath is replaced by the full saved path; before this line it
                    // held the destination folder.
                    source.FilePath = savePath;
                    source.LoadStatus = true;
                    downloadList.Add(source);
                    if (source.LastFile)
                    {
                        PcloudFinishedEvent?.Invoke(taskId, "Download", null, downloadList);
                    }
                }
                else
                {
                    source.LoadStatus = false;
                    source.ErrorCode = errorCode;
                    source.ErrorBody = errorMsg;
                    downloadList.Add(source);
                    if (source.LastFile)
                    {
                        PcloudFinishedEvent?.Invoke(taskId, "Download", null, downloadList);
                    }
                }
                return isLoad;
            }
            catch (Exception e)
            {
                LogMessager.WriteInfo("Pcloud downLoad error." + e.StackTrace);
                source.LoadStatus = false;
                source.ErrorCode = "download_exception";
                source.ErrorBody = e.Message;
                downloadList.Add(source);
                if (source.LastFile)
                {
                    PcloudFinishedEvent?.Invoke(taskId, "Download", null, downloadList);
                }
            }
            return false;
        }
        /// <summary>
        /// 获取下载路径
        /// </summary>
        /// <param name="fileid"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        private string GetDownLoadUrl(string fileid,string token)
        {
            // Turns a file id into a direct link: it POSTs to getfilelink with forcedownload=1 and
            // expects a reply with result "0", a hosts array and a path.
            PCloudUrl.PCloudUtilities p = new PCloudUrl.PCloudUtilities();
            HttpReqNetClient client = new HttpReqNetClient(p.DownloadFileUrl(fileid), "POST");
            client.TimeOutSet(10000);
            client.AddHead("Authorization", string.Format("Bearer {0}", token));
            HttpResponse h = client.GetHttpResponse("");
            if (h != null)
            {
                try
                {
                    GetDownUrlModel g = SerializerHelper.DeserializeObject<GetDownUrlModel>(h.ResponseBody);
                    if (g.result == "0" && g.hosts != null)
                    {
                        //获取下载信息成功
                        string host = g.hosts[0];
                        string path = g.path;
                        return string.Format("https://{0}{1}", host, path);
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception e)
                {
                    // A parse error, a null deserialized object or an empty hosts array all end up
                    // here and produce an empty link.
                    LogMessager.WriteInfo("Pcloud getdownloadurl exception : " + e.StackTrace);
                    return "";
                }
            }
            else
            {
                // No response also produces an empty link, which both download methods report with
                // ErrorCode "url".
                return "";
            }
        }
    }
}
