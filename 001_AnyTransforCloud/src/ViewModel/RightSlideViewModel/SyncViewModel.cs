using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using AnyTrans_for_Cloud.Converts;
using AnyTrans_for_Cloud.Model.Sync;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel.MenuControlViewModel;
using CloudManagerment;
using CloudManagerment.Utility;
using SyncCloudLib.CloudSync.Enums;
using SyncCloudLib.CloudSync.Model;
using SyncCloudLib.Utilities;
using ToolHelper.Common;

namespace AnyTrans_for_Cloud.ViewModel.RightSlideViewModel
{
    /// <summary>
    /// The sync task lists of the transfer panel: running, waiting and completed, read from the sync server through
    /// SyncHelper; tasks copied through this computer (CloudLocalSyncManager) join the running and completed lists
    /// </summary>
    public class SyncViewModel : ViewModelBase
    {
        private static readonly SyncViewModel _instance = new SyncViewModel();

        public static SyncViewModel GetInstance()
        {
            return _instance;
        }

        private SyncViewModel()
        {
            SyncHelper.GetInstance().SyncLoadWaittingTaskEvent += tasks => AddTasks(ListSyncWaiting, tasks, ListViewSourceTypeEnum.Syncing);
            SyncHelper.GetInstance().SyncLoadCompletedEvent += tasks => AddTasks(ListSyncComplete, tasks, ListViewSourceTypeEnum.SyncComplete);
        }

        public ObservableCollection<SyncTaskModel> ListSyncing { get; } = new ObservableCollection<SyncTaskModel>();

        public ObservableCollection<SyncTaskModel> ListSyncWaiting { get; } = new ObservableCollection<SyncTaskModel>();

        public ObservableCollection<SyncTaskModel> ListSyncComplete { get; } = new ObservableCollection<SyncTaskModel>();

        /// <summary>
        /// Reloads the three lists from the sync server (the tasks of this computer stay)
        /// </summary>
        public async void LoadSyncTasks()
        {
            string token = CloudManager.UserRealInfo?.token;
            string language = LanguageResManager.GetCultureDomainName();
            RunOnUI(() =>
            {
                RemoveServerTasks(ListSyncing);
                ListSyncWaiting.Clear();
                RemoveServerTasks(ListSyncComplete);
            });
            await SyncHelper.GetInstance().GetSyncingTask(URLManager.URL_SyncTasksRunning, token, (tasks, isLast) => AddTasks(ListSyncing, tasks, ListViewSourceTypeEnum.Syncing));
            await SyncHelper.GetInstance().GetSyncWaittingTaskList(URLManager.URL_SyncTasksWaiting, token, language);
            await SyncHelper.GetInstance().GetSyncCompleteTaskList(URLManager.URL_SyncTasksCompleted, token, language);
        }

        /// <summary>
        /// Shows a running task's progress (adds it to the running list when it is not there)
        /// </summary>
        public void CreateSyncingProgress(SyncTaskModel taskModel)
        {
            if (taskModel == null)
            {
                return;
            }
            taskModel.TransferProgressVisibility = Visibility.Visible;
            taskModel.TransferProgressText = string.Format("{0:0}%", taskModel.Progress);
            if (!ListSyncing.Contains(taskModel))
            {
                ListSyncing.Insert(0, taskModel);
            }
        }

        /// <summary>
        /// The list item of a task as the server (or CloudLocalSyncManager) describes it
        /// </summary>
        public SyncTaskModel ToViewModel(CloudTaskModel cloudTask, ListViewSourceTypeEnum sourceType)
        {
            SyncTaskModel taskModel = new SyncTaskModel
            {
                TaskID = cloudTask.id,
                Status = cloudTask.status,
                ErroeMessage = string.IsNullOrEmpty(cloudTask.code_text) ? cloudTask.message : cloudTask.code_text,
                CreateTime = ParseTime(cloudTask.created_at),
                TransferEnumType = sourceType,
                TaskImage = LanguageResManager.GetResourceValue("ATC_Sync_Online"),
                PStartTime = ParseTime(cloudTask.created_at)?.ToString(ConvertParameters.timeFormat) ?? "--",
                PEndTime = sourceType == ListViewSourceTypeEnum.SyncComplete ? ParseTime(cloudTask.updated_at)?.ToString(ConvertParameters.timeFormat) ?? "--" : "--",
                TransferSuccessConut = (cloudTask.count - cloudTask.files_count).ToString(),
                TransferFailedCount = cloudTask.files_count.ToString()
            };
            if (cloudTask.status == "failed")
            {
                taskModel.FailedText = taskModel.ErroeMessage;
            }
            cloudTask.files?.ForEach(f => taskModel.TransferFailedList.Add(f.name));
            CloudTaskItemModel task = cloudTask.task;
            if (task != null)
            {
                taskModel.Task = new TaskItemModel
                {
                    TaskID = task.id,
                    TaskName = task.name,
                    TaskSourceID = task.source_drive_id,
                    TaskTargetID = task.target_drive_id,
                    TaskSourcePath = task.source_path,
                    TaskTargetPath = task.target_path,
                    TaskType = Parse<ETSType>(task.type),
                    TaskModel = Parse<ETSMode>(task.mode),
                    TaskScope = Parse<ETSScope>(task.scope),
                    TaskConflict = Parse<ETSConflict>(task.conflict),
                    TaskFrequency = Parse<ETSFrequency>(task.frequency),
                    TaskExcuteTime = ParseTime(task.execute_time),
                    TaskCreateTime = ParseTime(task.created_at),
                    TaskNextExcuteTime = ParseTime(task.next_time),
                    Channel = Parse<ETSChannel>(task.channel),
                    IsNotice = Convert.ToString(task.notice) == "1" || string.Equals(Convert.ToString(task.notice), "true", StringComparison.OrdinalIgnoreCase)
                };
                SetCloud(task.source_drive_id, task.source_drive?.service, true, taskModel);
                SetCloud(task.target_drive_id, task.target_drive?.service, false, taskModel);
            }
            return taskModel;
        }

        private static void SetCloud(string driveId, string service, bool isSource, SyncTaskModel taskModel)
        {
            MenuCloudDataMode cloud = ProgramCaches.getInstence().MenuControlVM?.GetCloudBaseData(driveId);
            CloudEnum cloudType = cloud?.CloudType ?? CloudDataHelp.GetCloudEnum(service);
            string name = string.IsNullOrEmpty(cloud?.CloudNormalName) ? CloudDataHelp.GetCloudDisplayName(cloudType) : cloud.CloudNormalName;
            string icon = cloud?.CloudIcon?.ToString();
            string userName = cloud?.WebCloudBaseModel?.DriverInfo?.userDisplayName ?? cloud?.CloudEmail;
            if (isSource)
            {
                taskModel.PSourceCloudName = name;
                taskModel.PSourceCloudIcon = icon;
                taskModel.PSourceCloudUserName = userName;
                taskModel.SourceCloudType = cloudType.ToString();
            }
            else
            {
                taskModel.PTargetCloudName = name;
                taskModel.PTargetCloudIcon = icon;
                taskModel.PTargetCloudUserName = userName;
                taskModel.TargetCloudType = cloudType.ToString();
            }
        }

        private void AddTasks(ObservableCollection<SyncTaskModel> list, List<CloudTaskModel> tasks, ListViewSourceTypeEnum sourceType)
        {
            if (tasks == null)
            {
                return;
            }
            List<SyncTaskModel> items = tasks.Select(t => ToViewModel(t, sourceType)).ToList();
            RunOnUI(() =>
            {
                foreach (SyncTaskModel item in items.Where(i => list.All(l => l.TaskID != i.TaskID)))
                {
                    list.Add(item);
                }
            });
        }

        /// <summary>
        /// Takes off a list the tasks of the sync server (channel other than this computer's)
        /// </summary>
        private static void RemoveServerTasks(ObservableCollection<SyncTaskModel> list)
        {
            foreach (SyncTaskModel item in list.Where(t => t.Task == null || t.Task.Channel != ETSChannel.sticky).ToList())
            {
                list.Remove(item);
            }
        }

        private static void RunOnUI(Action action)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(action);
            }
        }

        private static T Parse<T>(string value) where T : struct
        {
            T result;
            Enum.TryParse(value, out result);
            return result;
        }

        private static DateTime? ParseTime(string time)
        {
            DateTime result;
            return DateTime.TryParse(time, out result) ? result : (DateTime?)null;
        }
    }
}
