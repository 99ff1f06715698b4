using System.Threading.Tasks;
using System.Threading;

namespace GooglePhotodll.GooglePhotoModel
{
    /// <summary>
    /// 非同期処理用変数
    /// </summary>
    public class TaskModel
    {
        /// <summary>
        /// 処理中断用Token
        /// </summary>
        public CancellationTokenSource cancellationTokenSource { get; set; }

        /// <summary>
        /// 非同期処理変数
        /// </summary>
        public Task<Task<bool>> task { get; set; }
    }
}
