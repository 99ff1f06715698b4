/*
 * Holds a task whose result is a Boolean task, together with a cancellation token source.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Facebookdll.FacebookModel
{
    public class TaskModel
    {
        public CancellationTokenSource cancellationTokenSource { set; get; }

        public Task<Task<Boolean>> task { set; get; }
    }
}
