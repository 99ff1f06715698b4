using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CloudManagerment.Utility;
using StandIns;
using SyncCloudLib.CloudSync.Model;
using SyncCloudLib.Utilities;
using Xunit;

namespace AnyTransforCloud.Tests
{
    /// <summary>
    /// The sync-task jobs through SyncCloudLib's SyncHelper as the program's sync view models call it (paths of URLManager),
    /// against AccountFixture's sync-server stand-in; the request is filled as SyncFileTaskViewModel fills it for the sync server.
    /// </summary>
    [Collection(AccountFixture.Name)]
    public class SyncTests
    {
        /// <summary>
        /// These are statics, so each app domain has its own copy. That is why the progress is read
        /// through program.Run, in the same domain OnProgress writes to.
        /// </summary>
        private static readonly BlockingCollection<string> progress = new BlockingCollection<string>();
        private static int calls;
        private readonly AccountFixture program;
        private readonly SyncServerStandIn server;
        /// <summary>
        /// Each test gets a fresh token. The Single and Empty checks count only the tasks listed
        /// for it.
        /// </summary>
        private readonly string token = Guid.NewGuid().ToString("N");

        public SyncTests(AccountFixture program)
        {
            this.program = program;
            server = program.SyncServer;
        }

        private static SyncHelper Sync => SyncHelper.GetInstance();

        private string At(string programUrl) => server.Url.TrimEnd('/') + programUrl.Substring(URLManager.Host.Length);

        /// <summary>
        /// FirstTime defaults to now, so the task can run on the next Step. A time a day ahead
        /// keeps it waiting.
        /// </summary>
        private static SyncResquestModel Request(string name, int files, DateTime? time = null, string frequency = "once") => new SyncResquestModel
        {
            Name = name, Channel = "default", SyncType = "oneway", scope = "folder", SyncMode = "copy", Conflict = "skip", frequency = frequency,
            FirstTime = (time ?? DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss"), SourcedriveId = "drive1", TargetdriveId = "drive2", TargetPath = "folder9",
            SourcePath = Enumerable.Range(1, files).Select(i => new SourceEntity { Id = "file" + i }).ToList()
        };

        private object Commit(SyncResquestModel request) => Sync.CommitSyncTask(At(URLManager.URL_SyncTasks), token, request, "en").Result;

        private List<CloudTaskModel> Running(List<bool?> lasts = null)
        {
            var all = new List<CloudTaskModel>();
            // The callback runs once per page. last is null on the earlier pages and true on the
            // final one.
            Sync.GetSyncingTask(At(URLManager.URL_SyncTasksRunning), token, (tasks, last) => { all.AddRange(tasks); lasts?.Add(last); }).Wait();
            return all;
        }

        private List<CloudTaskModel> Waiting()
        {
            var all = new List<CloudTaskModel>();
            // The event can pass null, which counts as no tasks.
            SyncHelper.SyncLoadWaittingTaskHandel add = tasks => all.AddRange(tasks ?? new List<CloudTaskModel>());
            Sync.SyncLoadWaittingTaskEvent += add;
            Sync.GetSyncWaittingTaskList(At(URLManager.URL_SyncTasksWaiting), token, "en").Wait();
            Sync.SyncLoadWaittingTaskEvent -= add;
            return all;
        }

        private List<CloudTaskModel> Completed()
        {
            var all = new List<CloudTaskModel>();
            SyncHelper.SyncLoadCompletedHandel add = tasks => all.AddRange(tasks);
            Sync.SyncLoadCompletedEvent += add;
            Sync.GetSyncCompleteTaskList(At(URLManager.URL_SyncTasksCompleted), token, "en").Wait();
            Sync.SyncLoadCompletedEvent -= add;
            return all;
        }

        [Fact]
        public void DeliveredTaskWaitsAndAnInvalidOneGetsTheServersErrors()
        {
            var error = Assert.IsType<SubmitTaskErrorMode>(Commit(Request("Nothing", 0)));
            Assert.Equal(new[] { "Choose the files to sync." }, error.errors.task);

            var task = Assert.IsType<CloudTaskItemModel>(Commit(Request("Photos", 2, DateTime.Now.AddDays(1))));
            Assert.Equal(("Photos", "file1,file2", "folder9", "drive1"), (task.name, task.source_path, task.target_path, task.source_drive_id));
            Assert.Equal(task.id, Waiting().Single().task.id);
            Assert.Empty(Running());
        }

        [Fact]
        public void EditChangesTheWaitingTask()
        {
            SyncResquestModel request = Request("Weekly", 1, DateTime.Now.AddDays(1), "week");
            request.id = ((CloudTaskItemModel)Commit(request)).id;
            request.Name = "Renamed";
            request.SyncMode = "backup";
            CloudTaskItemModel edited = Sync.EditSyncTaks(At(URLManager.URL_SyncTask), request, token).Result;
            Assert.Equal((request.id, "Renamed", "backup", "week"), (edited.id, edited.name, edited.mode, edited.frequency));
            Assert.Equal("Renamed", Waiting().Single().task.name);
        }

        [Fact]
        public void CanceledRunCompletesFailedAndRetryRunsItAgain()
        {
            Commit(Request("Photos", 3));
            server.Step();
            server.Step();
            string id = Running().Single().id;
            CloudTaskModel canceled = Sync.DeleteSyncingTask(At(URLManager.URL_SyncTaskCancel), id, token).Result;
            // A canceled run ends as failed with code "cancel".
            Assert.Equal((id, "failed", "cancel", 2), (canceled.id, canceled.status, canceled.code, canceled.files_count));
            Assert.Empty(Running());
            Assert.Equal("failed", Completed().Single().status);

            CloudTaskModel retried = Sync.RetrySyncTask(At(URLManager.URL_SyncTaskRetry), id, token).Result;
            Assert.Equal((id, "running"), (retried.id, retried.status));
            Assert.Equal(id, Running().Single().id);
            Assert.Empty(Completed());
        }

        [Fact]
        public void ListsAreReadPageByPage()
        {
            // With 2 per page, each list of 5 takes pages of 2, 2 and 1. That gives three reads
            // for running, waiting and completed.
            server.PerPage = 2;
            for (int i = 0; i < 5; i++)
            {
                Commit(Request("Now" + i, 1));
                Commit(Request("Later" + i, 1, DateTime.Now.AddDays(1)));
            }
            // This Step starts the five "Now" tasks. The "Later" ones stay waiting.
            server.Step();
            var lasts = new List<bool?>();
            Assert.Equal(5, Running(lasts).Select(t => t.task.name).Distinct().Count());
            Assert.Equal(new bool?[] { null, null, true }, lasts);
            Assert.Equal(Enumerable.Range(0, 5).Select(i => "Later" + i), Waiting().Select(t => t.task.name));
            server.Step();
            Assert.Equal(5, Completed().Select(t => t.id).Distinct().Count());
            // Page 3 is asked for once on each of the three list paths.
            Assert.Equal(3, server.Requests.Where(r => r.Query["page"] == "3").Select(r => r.Path).Distinct().Count());
        }

        [Fact]
        public void DeletesFromWaitingAndCompleted()
        {
            var later = (CloudTaskItemModel)Commit(Request("Later", 1, DateTime.Now.AddDays(1)));
            Commit(Request("Now", 1));
            server.Step();
            server.Step();
            // The completed task's address is built before deleting, so the second delete at the
            // end goes to the same address.
            string completed = At(string.Format(URLManager.URL_SyncTaskCompleted, Completed().Single().id));
            Assert.Equal(later.id, Sync.DeleteSyncWaittingTask(At(string.Format(URLManager.URL_SyncTaskWaiting, later.id)), token).Result.id);
            Assert.True(Sync.DeleteSyncCompleteTask(completed, token).Result);
            Assert.Empty(Waiting());
            Assert.Empty(Completed());
            // Deleting an already deleted completed task returns false.
            Assert.False(Sync.DeleteSyncCompleteTask(completed, token).Result);
        }

        /// <summary>
        /// SyncViewModel's progress handler, in the program's app domain; its first call fails as a view's might
        /// </summary>
        private static void OnProgress(SyncProgressModel model)
        {
            progress.Add(model.id + " " + model.current_count + " " + model.message);
            // The message is added before the throw, so the failed first call still appears among
            // the expected messages.
            if (Interlocked.Increment(ref calls) == 1) throw new InvalidOperationException("the view failed");
        }

        [Fact]
        public void ProgressArrivesAtTheProgramsAddressThroughProcessClientAlsoAfterItReconnects()
        {
            Commit(Request("Photos", 3));
            server.Step();
            // This uses the program's own progress address, not At, so it goes through the
            // fixture's redirect inside the program's domain.
            Assert.True(program.Run(() => Sync.ConnectProgressTask(URLManager.URL_SyncProgress, true, OnProgress)));
            try
            {
                string id = program.Run(new[] { At(URLManager.URL_SyncTasksRunning), token }, a =>
                {
                    string listed = null;
                    Sync.GetSyncingTask(a[0], a[1], (tasks, last) => listed = tasks.Single().id).Wait();
                    return listed;
                });
                // Waits at most 10 seconds, then gives "none" instead of blocking the test.
                Func<string> next = () => program.Run(() => progress.TryTake(out string m, 10000) ? m : "none");
                Assert.Equal(new[] { id + " 0 running", id + " 0 running" }, new[] { next(), next() });
                server.Step();
                server.Step();
                server.Step();
                Assert.Equal(new[] { id + " 1 running", id + " 2 running", id + " 3 success" }, new[] { next(), next(), next() });
                // Two sessions asked for this task's progress, which shows the connection was
                // opened again.
                Assert.Equal(2, server.ProgressAsks.Where(a => a.id == id).Select(a => a.session).Distinct().Count());
            }
            finally
            {
                // The connection is closed even when an assertion fails, so later tests do not
                // keep receiving this progress.
                program.Run(() =>
                {
                    Sync.CloseProgressTaskConnection(OnProgress);
                    return true;
                });
            }
        }
    }
}
