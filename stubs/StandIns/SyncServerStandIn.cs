// Stand-in for the sync server: the task endpoints SyncCloudLib's CloudSyncClient calls, on the paths of
// CloudManagerment/src/Utility/URLManager.cs (POST /api/sync-tasks, PATCH /api/sync-tasks/{id}, GET
// /api/sync-tasks/running|waiting|completed?page=n, PATCH running/{id}/cancel, PATCH completed/{id}/retry, DELETE
// waiting/{id} and completed/{id}), and the progress websocket ProcessClient sends {"id":...} to (WebSocketSharp's
// WebSocketServer on a second loopback port, at /progress). Tasks per bearer token, in memory: a delivered task waits for
// its execute_time; each Step() syncs one more source item of every running task (completed when all are done) and then
// starts the waiting tasks whose time has come; progress goes to the sessions that asked for the task.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace StandIns
{
    public sealed class SyncServerStandIn : StandInServer
    {
        private static readonly string[] Editable = { "name", "type", "mode", "scope", "conflict", "channel", "frequency", "execute_time", "notice" };
        private readonly List<(string token, Dictionary<string, object> task)> waiting = new List<(string, Dictionary<string, object>)>();
        private readonly List<Run> runs = new List<Run>();
        private readonly List<(Progress session, string id)> asks = new List<(Progress, string)>();
        private WebSocketServer progress;
        private int next;

        private sealed class Run
        {
            public string Id, Token, Status = "running", Code, Message, Created, Updated;
            public Dictionary<string, object> Task;
            public int Count, Done;
            public int Failed => Status == "failed" ? Count - Done : 0;
        }

        private sealed class Progress : WebSocketBehavior
        {
            internal SyncServerStandIn Server;

            protected override void OnMessage(MessageEventArgs e) => Server.Ask(this, Str((Dictionary<string, object>)Serializer.DeserializeObject(e.Data), "id"));

            internal void Push(string data)
            {
                if (State == WebSocketState.Open) Send(data);
            }
        }

        /// <summary>
        /// Tasks in a page of a list
        /// </summary>
        public int PerPage { get; set; } = 15;

        /// <summary>
        /// The progress websocket, "ws://127.0.0.1:port/progress"
        /// </summary>
        public string ProgressUrl { get; private set; }

        /// <summary>
        /// The task ids asked for on the progress websocket, with the id of the session that asked
        /// </summary>
        public List<(string session, string id)> ProgressAsks
        {
            get { lock (Gate) return asks.Select(a => (a.session.ID, a.id)).ToList(); }
        }

        public override void Start()
        {
            base.Start();
            int port = FreePort();
            progress = new WebSocketServer(IPAddress.Loopback, port);
            progress.Log.Output = (data, file) => { };
            progress.AddWebSocketService("/progress", () => new Progress { Server = this });
            progress.Start();
            ProgressUrl = "ws://127.0.0.1:" + port + "/progress";
        }

        public override void Dispose()
        {
            progress?.Stop();
            base.Dispose();
        }

        /// <summary>
        /// One step of the server's work: every running task syncs one more source item, then the due waiting tasks start
        /// (a once task leaves the waiting list, a repeated one waits for its next time)
        /// </summary>
        public void Step()
        {
            lock (Gate)
            {
                foreach (Run run in runs.Where(r => r.Status == "running").ToList())
                {
                    run.Status = ++run.Done < run.Count ? "running" : "success";
                    run.Updated = Now;
                    Push(run);
                }
                foreach (var (token, task) in waiting.Where(w => Time(w.task["next_time"]) <= DateTime.Now).ToList())
                {
                    runs.Add(new Run { Id = NextId(), Token = token, Task = new Dictionary<string, object>(task), Count = ((string)task["source_path"]).Split(',').Length, Created = Now, Updated = Now });
                    string frequency = (string)task["frequency"];
                    DateTime time = Time(task["next_time"]);
                    if (frequency == "once") waiting.RemoveAll(w => w.task == task);
                    else task["next_time"] = Format(frequency == "day" ? time.AddDays(1) : frequency == "week" ? time.AddDays(7) : time.AddMonths(1));
                }
            }
        }

        protected override (int status, object body) Answer(StandInRequest r, Dictionary<string, object> json)
        {
            string token = Regex.Match(r.Headers["Authorization"] ?? "", "^Bearer (.+)$").Groups[1].Value;
            if (token.Length == 0) return (401, Obj("message", "Unauthenticated."));
            Match m = Regex.Match(r.Path, @"^/api/sync-tasks(?:/(running|waiting|completed))?(?:/(\w+))?(?:/(cancel|retry))?$");
            string list = m.Groups[1].Value, id = m.Groups[2].Value;
            Dictionary<string, object> task = waiting.FirstOrDefault(w => w.token == token && (string)w.task["id"] == id).task;
            Run run = runs.FirstOrDefault(x => x.Token == token && x.Id == id && (x.Status == "running") == (list == "running"));
            switch (m.Success ? r.Method + " " + list + (id.Length > 0 ? " id " : " ") + m.Groups[3].Value : "")
            {
                case "POST  ": return Deliver(token, json);
                case "GET running ": return Page(r, runs.Where(x => x.Token == token && x.Status == "running").Select(Json));
                case "GET waiting ": return Page(r, waiting.Where(w => w.token == token).Select(w => (object)w.task));
                case "GET completed ": return Page(r, runs.Where(x => x.Token == token && x.Status != "running").Select(Json));
                case "PATCH  id " when task != null:
                    foreach (string key in Editable.Where(k => json.TryGetValue(k, out object v) && v != null)) task[key] = json[key];
                    task["next_time"] = task["execute_time"] = Format(Time(task["execute_time"]));
                    return (200, task);
                case "PATCH running id cancel" when run != null:
                    run.Status = "failed";
                    run.Code = "cancel";
                    run.Message = "Canceled by user.";
                    run.Updated = Now;
                    Push(run);
                    return (200, Json(run));
                case "PATCH completed id retry" when run != null && run.Status == "failed":
                    run.Status = "running";
                    run.Done = 0;
                    run.Code = run.Message = null;
                    run.Updated = Now;
                    return (200, Json(run));
                case "DELETE waiting id " when task != null:
                    waiting.RemoveAll(w => w.task == task);
                    return (200, task);
                case "DELETE completed id " when run != null:
                    runs.Remove(run);
                    return (200, Json(run));
            }
            return (404, Obj("message", "Not found."));
        }

        private (int, object) Deliver(string token, Dictionary<string, object> json)
        {
            object[] sources = json.TryGetValue("source_path", out object value) ? value as object[] ?? new object[0] : new object[0];
            var errors = new List<string>();
            if (string.IsNullOrEmpty(Str(json, "source_drive_id")) || string.IsNullOrEmpty(Str(json, "target_drive_id"))) errors.Add("The source and target drives are required.");
            if (sources.Length == 0) errors.Add("Choose the files to sync.");
            if (!new[] { "once", "day", "week", "month" }.Contains(Str(json, "frequency"))) errors.Add("The frequency is invalid.");
            if (!DateTime.TryParse(Str(json, "execute_time"), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time)) errors.Add("The execute time is invalid.");
            if (errors.Count > 0) return (422, Obj("message", "The given data was invalid.", "errors", Obj("task", errors)));
            var task = Obj("id", NextId(), "source_path", string.Join(",", sources.Select(s => Str((Dictionary<string, object>)s, "id"))), "execute_time", Format(time), "next_time", Format(time), "created_at", Now);
            foreach (string key in new[] { "name", "source_drive_id", "target_drive_id", "target_path", "type", "mode", "scope", "conflict", "channel", "frequency", "notice" })
            {
                task[key] = json.TryGetValue(key, out value) ? value : null;
            }
            waiting.Add((token, task));
            return (200, task);
        }

        private (int, object) Page(StandInRequest r, IEnumerable<object> items)
        {
            List<object> all = items.ToList();
            int page = int.TryParse(r.Query["page"], out int p) && p > 0 ? p : 1, last = Math.Max(1, (all.Count + PerPage - 1) / PerPage);
            string path = Url.TrimEnd('/') + r.Path;
            Func<int, string> at = n => n < 1 || n > last ? null : path + "?page=" + n;
            List<object> data = all.Skip((page - 1) * PerPage).Take(PerPage).ToList();
            int from = data.Count > 0 ? (page - 1) * PerPage + 1 : 0;
            return (200, Obj("current_page", page, "data", data, "first_page_url", at(1), "from", from, "last_page", last, "last_page_url", at(last),
                "next_page_url", at(page + 1), "path", path, "per_page", PerPage, "prev_page_url", at(page - 1), "to", from + data.Count - (from > 0 ? 1 : 0), "total", all.Count));
        }

        private object Json(Run run)
        {
            return Obj("id", run.Id, "status", run.Status, "count", run.Count, "files_count", run.Failed, "code", run.Code, "message", run.Message,
                "created_at", run.Created, "updated_at", run.Updated, "task", run.Task, "files", new object[0]);
        }

        private void Ask(Progress session, string id)
        {
            lock (Gate)
            {
                asks.Add((session, id));
                Run run = runs.FirstOrDefault(x => x.Id == id);
                if (run != null) session.Push(ProgressOf(run));
            }
        }

        private void Push(Run run)
        {
            string data = ProgressOf(run);
            foreach (var ask in asks.Where(a => a.id == run.Id)) ask.session.Push(data);
        }

        private static string ProgressOf(Run run)
        {
            return Serializer.Serialize(Obj("id", run.Id, "message", run.Status, "count", run.Count, "current_count", run.Done, "code", run.Code, "files_count", run.Failed));
        }

        private string NextId() => (++next).ToString(CultureInfo.InvariantCulture);

        private static string Now => Format(DateTime.Now);

        private static string Format(DateTime time) => time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

        private static DateTime Time(object time) => DateTime.Parse((string)time, CultureInfo.InvariantCulture);
    }
}
