namespace Boxdll.BoxModel
{
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// 等待中的上传下载任务
    /// </summary>
    public class TaskModel
    {
        public CancellationTokenSource cancellationTokenSource { get; set; }

        /// <summary>
        /// The outer task yields the inner transfer task, which must also be awaited to get the
        /// bool result.
        /// </summary>
        public Task<Task<bool>> task { get; set; }
    }
}
