/*
 * Groups a Task with its id and the CancellationTokenSource that can signal it to cancel.
 */
using System.Threading.Tasks;

namespace AnyTrans_for_Cloud.TransferManager
{
    public class TransferTaskModel
    {
        public Task task { get; set; }
        public string taskId { get; set; }
        public System.Threading.CancellationTokenSource cancelTaskModel { get; set; }
    }
}
