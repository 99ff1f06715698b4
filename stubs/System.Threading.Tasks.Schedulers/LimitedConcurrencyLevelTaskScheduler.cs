// Stand-in for the outside assembly System.Threading.Tasks.Schedulers (ParallelExtensionsExtras), which no served
// package gives: LimitedConcurrencyLevelTaskScheduler, a TaskScheduler that runs at most N tasks at once.
using System.Collections.Generic;
using System.Linq;

namespace System.Threading.Tasks.Schedulers
{
    /// <summary>
    /// Runs queued tasks on the thread pool, at most maxDegreeOfParallelism at once
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        private readonly LinkedList<Task> tasks = new LinkedList<Task>();
        private readonly int maxDegreeOfParallelism;
        private int running;

        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
        {
            this.maxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        public override int MaximumConcurrencyLevel => maxDegreeOfParallelism;

        protected override void QueueTask(Task task)
        {
            lock (tasks)
            {
                tasks.AddLast(task);
                if (running < maxDegreeOfParallelism)
                {
                    running++;
                    ThreadPool.UnsafeQueueUserWorkItem(_ => RunQueued(), null);
                }
            }
        }

        private void RunQueued()
        {
            while (true)
            {
                Task task;
                lock (tasks)
                {
                    if (tasks.Count == 0)
                    {
                        running--;
                        return;
                    }
                    task = tasks.First.Value;
                    tasks.RemoveFirst();
                }
                TryExecuteTask(task);
            }
        }

        // Never inline, so that every task goes through the queue and its limit.
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => false;

        protected override bool TryDequeue(Task task)
        {
            lock (tasks) return tasks.Remove(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (tasks) return tasks.ToArray();
        }
    }
}
