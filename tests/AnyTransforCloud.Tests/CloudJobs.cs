using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CloudManagerment;
using CloudObject;
using CloudObject.EventHandler;
using CloudObject.Model;
using StandIns;
using static AnyTransforCloud.Tests.AccountServerTests;

namespace AnyTransforCloud.Tests
{
    /// <summary>
    /// Jobs the cloud tests run in the program's app domain, as the program calls CloudManager
    /// </summary>
    internal static class CloudJobs
    {
        /// <summary>
        /// Bytes repeat every 251, which divides no power of two, so a part written at the wrong
        /// offset shows up as different bytes. Data(3) is 0, 7, 14. i * 7 stays within int for
        /// sizes up to 306783378.
        /// </summary>
        internal static byte[] Data(int size) => Enumerable.Range(0, size).Select(i => (byte)(i * 7 % 251)).ToArray();

        /// <summary>
        /// A stand-in started the first time a test asks for it, kept for the run
        /// </summary>
        internal static Lazy<T> Started<T>() where T : StandInServer, new() => new Lazy<T>(() =>
        {
            var server = new T();
            server.Start();
            return server;
        });

        /// <summary>
        /// A new empty folder of the cloud's tests under the test app data
        /// </summary>
        internal static string LocalFolder(string cloud) => Directory.CreateDirectory(Path.Combine(TempAppData.Ensure(), cloud, Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// A file with the bytes in a new folder of the cloud's tests; returns its path
        /// </summary>
        internal static string LocalFile(string cloud, string name, byte[] bytes)
        {
            string path = Path.Combine(LocalFolder(cloud), name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>
        /// A folder's pages (Search, as CloudLocalSyncManager loads them), or with a third value a keyword's (SearchCloudText on
        /// its thread, as SearchResultViewModel does): each callback asks for the next page while there is one
        /// </summary>
        internal static string Pages(string[] x)
        {
            var pages = new List<string>();
            var done = new ManualResetEventSlim();
            var search = new SearchCloudDrive { CloudId = x[0], SearchText = x[1], Limit = 2 };
            // Any third value selects the keyword search; the value itself is not used.
            Action next = () => { if (x.Length > 2) CloudManager.SearchCloudText(search); else CloudManager.Search(search); };
            Action<SearchEventHandler> callback = e =>
            {
                pages.Add(string.Join(",", (e.FileList ?? new List<FileInformation>()).Select(f => f.FileName + (f.IsFolder ? "/" : ""))));
                // The chain ends on the last page or on an error, and only then is done set.
                if (e.IsNextPage && !e.IsError) next(); else done.Set();
            };
            CloudManager.SearchCallback += callback;
            next();
            bool answered = done.Wait(10000);
            CloudManager.SearchCallback -= callback;
            return answered ? string.Join("|", pages) : "no answer";
        }

        /// <summary>
        /// Runs a transfer job, calling stop at its first progress; returns what the job returned, the last progress and the
        /// files CloudFinish reported ("name:status")
        /// </summary>
        internal static string Transfer(Func<bool> job, Action stop = null)
        {
            bool result = false;
            string events = Transfer(() => { result = job(); }, stop);
            return Line(result, events);
        }

        /// <summary>
        /// Runs a transfer job that returns nothing (a folder's); returns the last progress and the files CloudFinish reported
        /// </summary>
        internal static string Transfer(Action job, Action stop = null)
        {
            double progress = 0;
            var finished = new List<string>();
            // stop runs once, at the first progress event of any task, and is then dropped. Unlike
            // BoxTests, progress keeps the last value rather than the highest, and stays 0 if none
            // came.
            Action<ProgressEventhandler> onProgress = p => { progress = p.Progress; stop?.Invoke(); stop = null; };
            // A finish with neither a list nor a file adds nothing.
            Action<FinishEventhandler> onFinish = f => finished.AddRange((f.FileItemlist ?? new List<FileInformation> { f.FileItem }).Where(i => i != null).Select(i => i.FileName + ":" + i.LoadStatus));
            CloudManager.CloudProgress += onProgress;
            CloudManager.CloudFinish += onFinish;
            job();
            CloudManager.CloudProgress -= onProgress;
            CloudManager.CloudFinish -= onFinish;
            return Line(Math.Round(progress), string.Join(",", finished.OrderBy(f => f, StringComparer.Ordinal)));
        }

        /// <summary>
        /// Deletes a list as the list views do (Deletelist, each item reported through DeleteListEvent); returns the
        /// reports ("name:status") in order
        /// </summary>
        internal static string DeleteList(string cloudId, List<FileInformation> files, string separator = ",")
        {
            var deleted = new List<string>();
            // One signal is expected per item. With an empty list the count starts at zero and
            // Wait returns at once.
            var done = new CountdownEvent(files.Count);
            Action<FileInformation> callback = f =>
            {
                // Reports may arrive from several threads at once.
                lock (deleted) deleted.Add(f.FileName + ":" + f.delStatus);
                done.Signal();
            };
            CloudManager.DeleteListEvent += callback;
            CloudManager.Deletelist(cloudId, files);
            // After 10 seconds, whatever has been reported so far is returned.
            done.Wait(10000);
            CloudManager.DeleteListEvent -= callback;
            return string.Join(separator, deleted.OrderBy(d => d, StringComparer.Ordinal));
        }

        /// <summary>
        /// The user's name and quota as the drive's page shows them after GetUserInfo
        /// </summary>
        internal static string Quota(string cloudId)
        {
            CloudManager.GetUserInfo(cloudId);
            DriverInformation info = CloudManager.GetCloud(cloudId).DriverInfo;
            return Line(info.userDisplayName, info.quotaTotal, info.quotaUsed);
        }
    }
}
