using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AnyTrans_for_Cloud.Converts;
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.Model.Sync;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.ChildWindow;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel;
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
    /// SyncHelper, the running ones' progress from its progress connection; tasks copied through this computer
    /// (CloudLocalSyncManager) join the running and completed lists
    /// </summary>
    public class SyncViewModel : ViewModelBase
    {
        /// <summary>
        /// This is an eager singleton, so the constructor subscribes to the SyncHelper events
        /// exactly once for the life of the program.
        /// </summary>
        private static readonly SyncViewModel _instance = new SyncViewModel();
        private readonly object progressLock = new object();
        private bool isProgressConnected;

        public static SyncViewModel GetInstance()
        {
            return _instance;
        }

        private SyncViewModel()
        {
            // Waiting tasks are built with the Syncing source type too, so SetCommands tells them
            // apart from running tasks only by Status.
            SyncHelper.GetInstance().SyncLoadWaittingTaskEvent += tasks => AddTasks(ListSyncWaiting, tasks, ListViewSourceTypeEnum.Syncing);
            SyncHelper.GetInstance().SyncLoadCompletedEvent += tasks => AddTasks(ListSyncComplete, tasks, ListViewSourceTypeEnum.SyncComplete);
        }

        public ObservableCollection<SyncTaskModel> ListSyncing { get; } = new ObservableCollection<SyncTaskModel>();

        public ObservableCollection<SyncTaskModel> ListSyncWaiting { get; } = new ObservableCollection<SyncTaskModel>();

        public ObservableCollection<SyncTaskModel> ListSyncComplete { get; } = new ObservableCollection<SyncTaskModel>();

        /// <summary>
        /// Reloads the three lists from the sync server (the tasks of this computer stay); connects to the progress
        /// server first, so that listing the running tasks asks for their progress
        /// </summary>
        public async void LoadSyncTasks()
        {
            string token = CloudManager.UserRealInfo?.token;
            string language = LanguageResManager.GetCultureDomainName();
            // Dispatcher.Invoke is synchronous, so the lists are cleared before any request below
            // adds to them. Tasks of this computer (sticky channel) stay in the running and
            // completed lists; the waiting list is emptied whole.
            RunOnUI(() =>
            {
                RemoveServerTasks(ListSyncing);
                ListSyncWaiting.Clear();
                RemoveServerTasks(ListSyncComplete);
            });
            // The lock keeps two overlapping loads from both connecting. When the connection
            // fails, the flag stays false and the next load tries again.
            lock (progressLock)
            {
                if (!isProgressConnected)
                {
                    isProgressConnected = SyncHelper.GetInstance().ConnectProgressTask(URLManager.URL_SyncProgress, true, OnSyncProgress);
                }
            }
            // The running list is asked for only after the progress connection exists. The waiting
            // and completed lists arrive through the events subscribed in the constructor. isLast
            // is ignored, so every page is added.
            await SyncHelper.GetInstance().GetSyncingTask(URLManager.URL_SyncTasksRunning, token, (tasks, isLast) => AddTasks(ListSyncing, tasks, ListViewSourceTypeEnum.Syncing));
            await SyncHelper.GetInstance().GetSyncWaittingTaskList(URLManager.URL_SyncTasksWaiting, token, language);
            await SyncHelper.GetInstance().GetSyncCompleteTaskList(URLManager.URL_SyncTasksCompleted, token, language);
        }

        /// <summary>
        /// Closes the progress connection (sign-out)
        /// </summary>
        public void CloseProgressConnection()
        {
            lock (progressLock)
            {
                SyncHelper.GetInstance().CloseProgressTaskConnection(OnSyncProgress);
                isProgressConnected = false;
            }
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
            // Rounds to a whole percent, e.g. 42.6 shows as "43%".
            taskModel.TransferProgressText = string.Format("{0:0}%", taskModel.Progress);
            // Contains compares by reference. New tasks go on top.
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
            if (cloudTask.status == "running")
            {
                taskModel.TransferProgressVisibility = Visibility.Visible;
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
            // Tasks of this computer (sticky) get no server commands. A null task has a null
            // channel, so it does get them.
            if (task?.channel != ETSChannel.sticky.ToString())
            {
                SetCommands(taskModel);
            }
            return taskModel;
        }

        /// <summary>
        /// A task of the sync server: a running one is cancelled, a waiting one deleted or edited, a completed one
        /// deleted or (failed) retried; the lists are reloaded after
        /// </summary>
        private void SetCommands(SyncTaskModel taskModel)
        {
            SyncHelper sync = SyncHelper.GetInstance();
            string id = taskModel.TaskID;
            // The completed type is checked before status, because the completed list holds tasks
            // whose status may be any value.
            if (taskModel.TransferEnumType == ListViewSourceTypeEnum.SyncComplete)
            {
                taskModel.CancelCommand = Reloading(() => sync.DeleteSyncCompleteTask(string.Format(URLManager.URL_SyncTaskCompleted, id), CloudManager.UserRealInfo?.token));
                if (taskModel.Status == "failed")
                {
                    taskModel.RestartCommand = Reloading(() => sync.RetrySyncTask(URLManager.URL_SyncTaskRetry, id, CloudManager.UserRealInfo?.token));
                    taskModel.RestartButtonVisibility = Visibility.Visible;
                }
            }
            else if (taskModel.Status == "running")
            {
                ICommand cancel = Reloading(() => sync.DeleteSyncingTask(URLManager.URL_SyncTaskCancel, id, CloudManager.UserRealInfo?.token));
                // Cancelling a running task asks first; only a Yes (result true) sends the request
                // and reloads.
                taskModel.CancelCommand = new RelayCommand(p =>
                {
                    ChildWindowModel confirm = new ChildWindowModel();
                    confirm.WindowClosedEvent += result =>
                    {
                        if (result)
                        {
                            cancel.Execute(null);
                        }
                    };
                    ToolsHelperView.OpenConfirmWindow(confirm, ButtonTypeEnum.YesNO, LanguageResManager.GetResourceValue("CWTitle_SyncTaskCancel"), LanguageResManager.GetResourceValue("CWTip_SyncTaskCancel"));
                });
            }
            else
            {
                taskModel.CancelCommand = Reloading(() => sync.DeleteSyncWaittingTask(string.Format(URLManager.URL_SyncTaskWaiting, id), CloudManager.UserRealInfo?.token));
                taskModel.EditCommand = new RelayCommand(p =>
                {
                    SyncFileTaskControl editControl = new SyncFileTaskControl(true) { DataContext = new SyncFileTaskViewModel(taskModel.Task) };
                    editControl.Part_Start.Content = LanguageResManager.GetResourceValue("Button_Save");
                    ChildWindowManager.GetInstance().OpenChildWindow(editControl);
                });
            }
        }

        /// <summary>
        /// A command that sends the request, then reloads the lists
        /// </summary>
        private ICommand Reloading(Func<Task> request)
        {
            // The lists reload only after the request's task has completed.
            return new RelayCommand(async p =>
            {
                await request();
                LoadSyncTasks();
            });
        }

        /// <summary>
        /// Shows the progress the progress server sends on its running task; one that ended moves to the completed list
        /// </summary>
        private void OnSyncProgress(SyncProgressModel model)
        {
            // A value that does not parse stays 0.
            int count, current;
            int.TryParse(model.count, out count);
            int.TryParse(model.current_count, out current);
            RunOnUI(() =>
            {
                // Progress for a task that is not in the running list is dropped.
                SyncTaskModel taskModel = ListSyncing.FirstOrDefault(t => t.TaskID == model.id);
                if (taskModel == null)
                {
                    return;
                }
                // A count of 0 gives 0 instead of dividing by zero; e.g. 3 of 12 gives 25.
                taskModel.Progress = count > 0 ? current * 100d / count : 0;
                taskModel.TransferStateText = string.Format("{0}/{1}", current, count);
                // Any message other than "running" reloads all three lists, which moves an ended
                // task to the completed list.
                if (model.message != "running")
                {
                    LoadSyncTasks();
                }
            });
        }

        /// <summary>
        /// The cloud comes from the menu's cache by drive id. When it is not there, the type comes
        /// from the service name and the name from the type, and icon and user name are null.
        /// </summary>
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

        /// <summary>
        /// Items are built off the UI thread and added on it. Those whose TaskID is already listed
        /// are skipped, so repeated pages or overlapping loads add no duplicates.
        /// </summary>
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
            // ToList takes a copy first, because removing from the collection while the Where
            // enumerates it would throw. Items with no Task count as server tasks.
            foreach (SyncTaskModel item in list.Where(t => t.Task == null || t.Task.Channel != ETSChannel.sticky).ToList())
            {
                list.Remove(item);
            }
        }

        /// <summary>
        /// Invoke blocks until the action has run. With no Application the action is silently
        /// dropped.
        /// </summary>
        private static void RunOnUI(Action action)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// A null or unparsable value gives default(T), the enum value 0.
        /// </summary>
        private static T Parse<T>(string value) where T : struct
        {
            T result;
            Enum.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// A null or unparsable time gives null, which the list shows as "--".
        /// </summary>
        private static DateTime? ParseTime(string time)
        {
            DateTime result;
            return DateTime.TryParse(time, out result) ? result : (DateTime?)null;
        }
    }
}
