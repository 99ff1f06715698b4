using CloudObject.EventHandler;

namespace Instagramdll
{
    /// <summary>
    /// Instagram 下载事件转发到网盘事件
    /// </summary>
    public sealed partial class InstagramManager
    {
        /// <summary>
        /// Passes the downloader's arguments on, tagged with this CloudId.
        /// </summary>
        private void InstagramDownload_ProgressEvent(double progress, long total, double speed, string taskId)
        {
            OnProgress(new ProgressEventhandler(CloudId, taskId, progress, total, speed));
        }

        private void InstagramDownload_FinishedEvent(string taskId)
        {
            OnFinish(new FinishEventhandler(CloudId, taskId));
        }

        /// <summary>
        /// Failures are reported under the operation name download.
        /// </summary>
        private void InstagramDownload_FailedEvent(string message, string taskId)
        {
            OnException(new ExceptionEventHandler(CloudId, taskId, "download", message));
        }
    }
}
