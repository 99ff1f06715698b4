using System;
using System.Diagnostics;

namespace HttpLib
{
    /// <summary>
    /// Turns byte counts into the progress callback's arguments.
    /// </summary>
    internal static class LoadProgress
    {
        /// <summary>
        /// Report (percent, total bytes, KB/s, taskId)
        /// </summary>
        internal static void Report(Action<double, long, double, string> progress, string taskId, long done, long total, long moved, Stopwatch watch)
        {
            if (progress == null)
            {
                return;
            }
            // A 1 ms floor keeps the speed finite on a report made right after the watch starts.
            double seconds = Math.Max(watch.Elapsed.TotalSeconds, 0.001);
            // Zero total reports 100 percent. Speed uses only bytes moved in this run, e.g. 2048
            // KB in 2 s gives 1024 KB/s.
            progress(total > 0 ? done * 100.0 / total : 100, total, Math.Round(moved / 1024.0 / seconds, 2), taskId);
        }
    }
}
