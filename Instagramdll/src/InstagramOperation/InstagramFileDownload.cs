/*
 * Downloads one media item to a local folder with chunked HTTP loading and reports through three
 * events. Progress goes straight to NetUtil.LoadAsync, completion is raised with the task id after
 * loading returns, and failure is raised with the message and the task id before the error is
 * rethrown.
 */
using CloudObject;
using HttpLib;
using ToolHelper.SysLog;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Instagramdll.InstagramOperation
{
    /// <summary>
    /// 文件下载
    /// </summary>
    public sealed class InstagramFileDownload
    {
        public event Action<string> FinishedEvent;

        public event Action<double,long, double, string> ProgressEvent;

        public event Action<string,string> FailedEvent;

        public async Task<bool> DownloadFile<T>(T t, FileInformation source, string targetPath, string taskId, System.Threading.CancellationToken ct)
        {
            LogMessager.WriteInfo("Instagram download file start");

            // The token arrives as a generic value; anything that is not a non-empty string ends
            // the call with false before any disk or network work.
            string token = t as string;

            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("Instagram : token is null");
                return false;
            }    
            if (source == null)
            {
                LogMessager.WriteInfo("Instagram : source is null.");
                return false;
            }

            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }
            //本地存储路径
            string localPath = Path.Combine(targetPath, ToolHelper.FileNameTools.FileNameTool.GetValidFileName(source.FileName));

            NetClient client = new NetClient();
            try
            {
                LoadEntity entity = new LoadEntity()
                {
                    Url = source.file_url,
                    FileSize = source.FileSize,
                    ChunkSize = 1048576,
                    TaskId = taskId,
                    CancelToken = ct
                };

                bool loaded = await new NetUtil() .LoadAsync(entity, localPath, null, ProgressEvent);
                // FinishedEvent fires whenever LoadAsync returns, even when it returns false.
                if (FinishedEvent != null)
                {
                    FinishedEvent(taskId);
                }
                return loaded;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("facebook downLoad error." + ex.Message);
                if (FailedEvent != null)
                {
                    FailedEvent(ex.Message,taskId);
                }
                // The new exception carries only the message text, not the original exception's
                // type or stack trace.
                throw new Exception(ex.Message);
            }
            return false;
        }
    }
}
