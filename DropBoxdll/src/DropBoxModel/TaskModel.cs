/*
 * Pairs a task with the token source that can cancel it.
 */
namespace DropBoxdll.DropBoxModel
{
    using System.Runtime.Serialization.Json;
    using System.Runtime.Serialization.Formatters;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Threading.Tasks;
    using System.Threading;

    public class TaskModel
    {
        /// <summary>
        /// Cancel affects the task only if its code observes this source's token.
        /// </summary>
        public CancellationTokenSource cancellationTokenSource { get; set; }

        /// <summary>
        /// Awaiting this once yields the inner Task&lt;bool&gt;, so a second await is needed for
        /// the result.
        /// </summary>
        public Task<Task<bool>> task { get; set; }
    }
}
