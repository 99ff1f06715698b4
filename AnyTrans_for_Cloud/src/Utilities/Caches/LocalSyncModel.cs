/*
 * Holds the state of one sync run: the items to export, the task, its progress, and two lists of
 * string IDs, one for downloads and one for failures. Every property reads and writes its backing
 * field directly, with no checks.
 */
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Model.Sync;
using SyncCloudLib.CloudSync.Model;
using System.Collections.Generic;

namespace AnyTrans_for_Cloud.Utilities.Caches
{
    public class LocalSyncModel
    {
        /// <summary>
        /// Has no initializer, so ExportItem stays null until it is assigned.
        /// </summary>
        private List<CloudDetailEntityModel> _exportItem;

        public List<CloudDetailEntityModel> ExportItem
        {
            get { return _exportItem; }
            set { _exportItem = value; }
        }

        private SyncTaskModel taskModel;

        public SyncTaskModel TaskModel
        {
            get { return taskModel; }
            set { taskModel = value; }
        }

        private SyncProgressModel syncProgress;

        public SyncProgressModel SyncProgress
        {
            get { return syncProgress; }
            set { syncProgress = value; }
        }

        /// <summary>
        /// Starts as an empty list, so callers can add to it without assigning it first.
        /// </summary>
        private List<string> downloadIdList = new List<string>();

        public List<string> DownloadIdList
        {
            get { return downloadIdList; }
            set { downloadIdList = value; }
        }

        private List<string> _failedList = new List<string>();

        /// <summary>
        /// Assigning this replaces the stored list reference; the old entries are not copied over.
        /// </summary>
        public List<string> FailedList
        {
            get { return _failedList; }
            set { _failedList = value; }
        }
    }
}
