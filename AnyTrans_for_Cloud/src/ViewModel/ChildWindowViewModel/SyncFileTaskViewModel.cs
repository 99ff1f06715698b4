using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Model.Sync;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.Utilities.Caches;
using AnyTrans_for_Cloud.View.ChildWindow;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;
using AnyTrans_for_Cloud.ViewModel.RightSlideViewModel;
using CloudManagerment;
using CloudManagerment.Utility;
using SyncCloudLib.CloudSync.Enums;
using SyncCloudLib.CloudSync.Model;
using SyncCloudLib.Utilities;
using ToolHelper.SysLog;

namespace AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel
{
    /// <summary>
    /// The sync task page: mode, way (the sync server, or through this computer), when (now, once, weekly, monthly,
    /// at a time) and name; creating the task goes to SyncHelper (server) or CloudLocalSyncManager (this computer),
    /// editing a task of the server to SyncHelper's EditSyncTaks
    /// </summary>
    public class SyncFileTaskViewModel : ViewModelBase
    {
        private readonly SyncResquestModel resquestModel;
        private readonly List<CloudDetailEntityModel> syncList;
        private readonly CloudDetailEntityModel targetFolder;
        private string _taskName;
        private SyncModeModel _selectSyncModel;
        private DateTime _selectedTime = DateTime.Now;
        private string _syncTime;
        private bool _isNowChecked = true;
        private bool _isNotice;

        /// <summary>
        /// The sync dialog this page slides in
        /// </summary>
        public SyncFilesControl viewControl;

        /// <summary>
        /// The page's view, set when it loads
        /// </summary>
        public SyncFileTaskControl taskControl;

        public iCLoudDriveDetailViewModel selectSourceiCloud;
        public iCLoudDriveDetailViewModel selectTargetiCloud;

        public SyncFileTaskViewModel(SyncResquestModel resquestModel, List<CloudDetailEntityModel> syncList, CloudDetailEntityModel targetFolder)
        {
            this.resquestModel = resquestModel;
            this.syncList = syncList;
            this.targetFolder = targetFolder;
            // The name defaults to the first item's name. With nothing to sync it takes the target
            // folder's name, or null when there is no target either.
            TaskName = syncList.Count > 0 ? syncList[0].FileName : targetFolder?.FileName;
            SyncModeList.Add(CreateMode("SyncFileTaskControl_Mode1_Title", ETSMode.Sync, ETSConflict.right2left));
            SyncModeList.Add(CreateMode("SyncFileTaskControl_Mode2_Title", ETSMode.Sync, ETSConflict.left2right));
            SyncModeList.Add(CreateMode("SyncFileTaskControl_Mode3_Title", ETSMode.Merge, ETSConflict.right2left));
            SyncModeList[0].IsSelected = true;
            SelectSyncModel = SyncModeList[0];

            CloudManagerment.Model.TrafficeModel traffic = CloudManager.GetUserFreeTraffic();
            // IsTrafficEmpty stays false when no traffic info comes back, so a failed lookup still
            // offers the server way.
            SyncModeModel serverPass = new SyncModeModel
            {
                Title = LanguageResManager.GetResourceValue("SyncFileTaskControl_PaseModeTitle1"),
                SyncPass = ETSChannel.Timer,
                IsTrafficEmpty = traffic != null && traffic.traffic_used >= traffic.traffic_total,
                GetTrafficCommand = new RelayCommand(p => OpenWebHeper.GetInstance().OpenFormalBuyTraffic())
            };
            SyncModeModel localPass = new SyncModeModel { Title = LanguageResManager.GetResourceValue("SyncFileTaskControl_PaseModeTitle3"), SyncPass = ETSChannel.CloudChannel };
            // When the free traffic is used up, the next line preselects this computer instead of
            // the server.
            SyncPassList.Add(serverPass);
            SyncPassList.Add(localPass);
            (serverPass.IsTrafficEmpty ? localPass : serverPass).IsSelected = true;

            SyncTimeList.Add(new SyncModeModel { Title = LanguageResManager.GetResourceValue("SyncFileTaskControl_Frequency_Once"), SyncFrequency = ETSFrequency.Once, IsSelected = true });
            SyncModeModel weekly = new SyncModeModel { Title = LanguageResManager.GetResourceValue("SyncFileTaskControl_Frequency_Week"), SyncFrequency = ETSFrequency.week };
            for (int day = 0; day < 7; day++)
            {
                // The counter is cast to DayOfWeek and SyncDayEnum by number, 0 being Sunday.
                // Today's weekday starts selected.
                weekly.SyncDayList.Add(new SyncModeModel { Title = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName((DayOfWeek)day), SyncDayType = (SyncDayEnum)day, IsSelected = day == (int)DateTime.Now.DayOfWeek });
            }
            SyncTimeList.Add(weekly);
            SyncModeModel monthly = new SyncModeModel { Title = LanguageResManager.GetResourceValue("SyncFileTaskControl_Frequency_Month"), SyncFrequency = ETSFrequency.Monthly };
            // Only days 1 to 28 are offered, so the day exists in every month. From the 29th to
            // the 31st, day 28 starts selected; for example, the 31st selects 28.
            for (int day = 1; day <= 28; day++)
            {
                monthly.SyncDayList.Add(new SyncModeModel { Title = day.ToString(), TimeTitle = day.ToString(), SyncDayType = SyncDayEnum.Day, IsSelected = day == Math.Min(DateTime.Now.Day, 28) });
            }
            SyncTimeList.Add(monthly);

            for (int hour = 0; hour < 24; hour++)
            {
                HourList.Add(new SyncChooseTimeModel { TimeCount = hour, IsSelected = hour == DateTime.Now.Hour });
            }
            for (int minute = 0; minute < 60; minute++)
            {
                MinuteList.Add(new SyncChooseTimeModel { TimeCount = minute, IsSelected = minute == DateTime.Now.Minute });
            }
            // This writes SyncTime from the preselected hour and minute, so it holds the current
            // time before the user picks one.
            SetChooseTime();
        }

        /// <summary>
        /// The page editing a waiting task of the sync server, with its name, mode and notice
        /// </summary>
        public SyncFileTaskViewModel(TaskItemModel task)
            : this(new SyncResquestModel { id = task.TaskID, SyncMode = task.TaskModel == ETSMode.InsertOrUpdate ? task.TaskModel.ToString() : null }, new List<CloudDetailEntityModel>(), null)
        {
            // The request keeps SyncMode only when it is InsertOrUpdate, so FillRequest leaves it
            // alone. Otherwise it is null and FillRequest derives mode and conflict from the
            // selection again.
            TaskName = task.TaskName;
            IsNotice = task.IsNotice;
            SyncModeList[0].IsSelected = false;
            // Reverses the mapping in FillRequest. Backup came from the merge mode (index 2),
            // rename from the left2right sync (index 1), and anything else from the first mode.
            SelectSyncModel = SyncModeList[task.TaskModel == ETSMode.backup ? 2 : task.TaskConflict == ETSConflict.rename ? 1 : 0];
            SelectSyncModel.IsSelected = true;
            // An edit is always saved on the sync server, so the server way is selected even when
            // the constructor preselected this computer for lack of traffic.
            SyncPassList[0].IsSelected = true;
            SyncPassList[1].IsSelected = false;
        }

        #region Properties

        public string TaskName
        {
            get { return _taskName; }
            set { _taskName = value; OnPropertyChanged("TaskName"); }
        }

        public ObservableCollection<SyncModeModel> SyncModeList { get; } = new ObservableCollection<SyncModeModel>();

        /// <summary>
        /// The ways to run the task: the sync server (Timer; needs traffic) or this computer (CloudChannel)
        /// </summary>
        public ObservableCollection<SyncModeModel> SyncPassList { get; } = new ObservableCollection<SyncModeModel>();

        /// <summary>
        /// How often: once, weekly (SyncDayList: the weekdays), monthly (SyncDayList: the days)
        /// </summary>
        public ObservableCollection<SyncModeModel> SyncTimeList { get; } = new ObservableCollection<SyncModeModel>();

        public ObservableCollection<SyncChooseTimeModel> HourList { get; } = new ObservableCollection<SyncChooseTimeModel>();

        public ObservableCollection<SyncChooseTimeModel> MinuteList { get; } = new ObservableCollection<SyncChooseTimeModel>();

        public SyncModeModel SelectSyncModel
        {
            get { return _selectSyncModel; }
            set { _selectSyncModel = value; OnPropertyChanged("SelectSyncModel"); }
        }

        /// <summary>
        /// The day of a timed task
        /// </summary>
        public DateTime SelectedTime
        {
            get { return _selectedTime; }
            set { _selectedTime = value; OnPropertyChanged("SelectedTime"); }
        }

        /// <summary>
        /// The time of a timed task, HH:mm
        /// </summary>
        public string SyncTime
        {
            get { return _syncTime; }
            set { _syncTime = value; OnPropertyChanged("SyncTime"); }
        }

        /// <summary>
        /// Run now, not at a chosen time
        /// </summary>
        public bool IsNowChecked
        {
            get { return _isNowChecked; }
            set { _isNowChecked = value; OnPropertyChanged("IsNowChecked"); }
        }

        /// <summary>
        /// Send a notice when the task ends
        /// </summary>
        public bool IsNotice
        {
            get { return _isNotice; }
            set { _isNotice = value; OnPropertyChanged("IsNotice"); }
        }

        #endregion

        #region Time

        /// <summary>
        /// A once task cannot run in the past: on today's date the past hours and minutes are disabled and a past
        /// choice moves to now
        /// </summary>
        public void CheckChooseTime(int hour, int minute)
        {
            DateTime now = DateTime.Now;
            // The limits apply only to a once task on today's date. Weekly, monthly or a later day
            // leave every hour and minute enabled.
            bool isToday = SyncTimeList.FirstOrDefault(p => p.IsSelected)?.SyncFrequency == ETSFrequency.Once && SelectedTime.Date == now.Date;
            foreach (SyncChooseTimeModel item in HourList)
            {
                item.IsEnabled = !isToday || item.TimeCount >= now.Hour;
            }
            // Minutes are limited whenever the chosen hour is not after the current one.
            bool isThisHour = isToday && hour <= now.Hour;
            foreach (SyncChooseTimeModel item in MinuteList)
            {
                item.IsEnabled = !isThisHour || item.TimeCount >= now.Minute;
            }
            // For example, at 14:30 a choice of 14:10 or 13:50 moves to 14:30. SyncTime is not
            // updated here.
            if (isToday && (hour < now.Hour || (hour == now.Hour && minute < now.Minute)))
            {
                SelectTime(now.Hour, now.Minute);
            }
        }

        /// <summary>
        /// Takes a time typed as HH:mm; false when it is not one
        /// </summary>
        public bool CheckChooseTime(string time)
        {
            DateTime parsed;
            // "HH:mm" needs two-digit hours and minutes, so "9:05" or "24:00" is rejected and
            // nothing changes.
            if (!DateTime.TryParseExact(time, "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
            {
                return false;
            }
            // This selects first, then lets the check move a past time to now, and writes SyncTime
            // last so it shows the adjusted time.
            SelectTime(parsed.Hour, parsed.Minute);
            CheckChooseTime(parsed.Hour, parsed.Minute);
            SetChooseTime();
            return true;
        }

        /// <summary>
        /// Writes the chosen hour and minute as the task's time
        /// </summary>
        public void SetChooseTime()
        {
            // With nothing selected, the hour or minute falls back to 0. For example, 7 and 5 give
            // "07:05".
            int hour = HourList.FirstOrDefault(p => p.IsSelected)?.TimeCount ?? 0;
            int minute = MinuteList.FirstOrDefault(p => p.IsSelected)?.TimeCount ?? 0;
            SyncTime = string.Format("{0:00}:{1:00}", hour, minute);
        }

        private void SelectTime(int hour, int minute)
        {
            foreach (SyncChooseTimeModel item in HourList)
            {
                item.IsSelected = item.TimeCount == hour;
            }
            foreach (SyncChooseTimeModel item in MinuteList)
            {
                item.IsSelected = item.TimeCount == minute;
            }
        }

        #endregion

        /// <summary>
        /// Creates the task: through this computer with CloudLocalSyncManager, else on the sync server with SyncHelper;
        /// then shows the created page, or the page's failure tip. An edited task is saved on the server and the page closes
        /// </summary>
        public void OnCommandCreateSync()
        {
            FillRequest();
            // Only a task opened for editing has an id, and an edit never runs through this
            // computer.
            bool isEdit = !string.IsNullOrEmpty(resquestModel.id);
            if (!isEdit && SyncPassList.FirstOrDefault(p => p.IsSelected)?.SyncPass == ETSChannel.CloudChannel)
            {
                CloudLocalSyncManager localSync = new CloudLocalSyncManager { sourceiCloudDrive = selectSourceiCloud, targetiCloudDrive = selectTargetiCloud };
                // A background thread does not keep the app alive on exit. The created page shows
                // at once, not after the local sync ends.
                new System.Threading.Thread(() => localSync.LoaclSyncCloudData(syncList, resquestModel, targetFolder)) { Name = "LocalSyncThread", IsBackground = true }.Start();
                ShowCreated(3);
                return;
            }
            Task.Run(async () =>
            {
                // This runs off the UI thread, so every UI change below goes through the
                // dispatcher.
                object result = isEdit ? await SyncHelper.GetInstance().EditSyncTaks(URLManager.URL_SyncTask, resquestModel, CloudManager.UserRealInfo.token)
                    : await SyncHelper.GetInstance().CommitSyncTask(URLManager.URL_SyncTasks, CloudManager.UserRealInfo.token, resquestModel, LanguageResManager.GetCultureDomainName());
                // Only a CloudTaskItemModel counts as success. Anything else, null included, is a
                // failure, and a message is logged only when the result is a SubmitTaskErrorMode.
                if (result is CloudTaskItemModel)
                {
                    SyncViewModel.GetInstance().LoadSyncTasks();
                    if (isEdit)
                    {
                        Application.Current?.Dispatcher.BeginInvoke(new Action(() => ChildWindowManager.GetInstance().CloseChildWindow()));
                        return;
                    }
                    ShowCreated(2);
                }
                else
                {
                    LogMessager.WriteInfo("Create sync task failed: " + (result as SubmitTaskErrorMode)?.message);
                    Application.Current?.Dispatcher.Invoke(() => taskControl?.ShowFailedTip());
                }
            });
        }

        /// <summary>
        /// Writes the chosen name, mode, way and time into the request (a pCloud source keeps its InsertOrUpdate mode)
        /// </summary>
        private void FillRequest()
        {
            resquestModel.Name = TaskName;
            resquestModel.Notice = IsNotice;
            bool isLocal = SyncPassList.FirstOrDefault(p => p.IsSelected)?.SyncPass == ETSChannel.CloudChannel;
            // This computer maps to the fast channel and the "local" type, the server to the
            // default channel and the one-way type.
            resquestModel.Channel = (isLocal ? ETSChannel.fast : ETSChannel.@default).ToString();
            resquestModel.SyncType = isLocal ? "local" : ETSType.oneway.ToString();
            resquestModel.scope = ETSScope.folder.ToString();
            if (string.IsNullOrEmpty(resquestModel.SyncMode))
            {
                // The merge mode is sent as backup and either sync mode as copy. Left2right sends
                // rename and the others send skip.
                bool isTwoWay = SelectSyncModel?.SyncMode == ETSMode.Merge;
                resquestModel.SyncMode = (isTwoWay ? ETSMode.backup : ETSMode.copy).ToString();
                resquestModel.Conflict = (SelectSyncModel?.SyncConflict == ETSConflict.left2right ? ETSConflict.rename : ETSConflict.skip).ToString();
            }
            else if (string.IsNullOrEmpty(resquestModel.Conflict))
            {
                resquestModel.Conflict = ETSConflict.skip.ToString();
            }
            SyncModeModel frequency = SyncTimeList.FirstOrDefault(p => p.IsSelected);
            // A task run now, a task run through this computer, or one with no frequency chosen
            // runs once from the current time, and the chosen day and time are ignored.
            if (IsNowChecked || isLocal || frequency == null)
            {
                resquestModel.frequency = ETSFrequency.once.ToString();
                resquestModel.FirstTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                return;
            }
            resquestModel.frequency = (frequency.SyncFrequency == ETSFrequency.Monthly ? ETSFrequency.month : frequency.SyncFrequency == ETSFrequency.week ? ETSFrequency.week : ETSFrequency.once).ToString();
            DateTime time;
            // If SyncTime does not parse, time keeps its default and the task starts at midnight
            // of the chosen day. For "09:30" the day gets 9 h and 30 min added.
            DateTime.TryParseExact(SyncTime, "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out time);
            resquestModel.FirstTime = SelectedTime.Date.AddHours(time.Hour).AddMinutes(time.Minute).ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Closes the sync dialog (queued, after a caller that closes it itself) and shows the created page
        /// </summary>
        private void ShowCreated(int createdType)
        {
            // This is queued through the dispatcher because it is also called from a worker
            // thread.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                ChildWindowManager.GetInstance().CloseChildWindow();
                ChildWindowManager.GetInstance().OpenChildWindow(new SyncFileTaskCreatedControl(createdType));
            }));
        }

        private static SyncModeModel CreateMode(string titleKey, ETSMode mode, ETSConflict conflict)
        {
            return new SyncModeModel { Title = LanguageResManager.GetResourceValue(titleKey), SyncMode = mode, SyncConflict = conflict };
        }
    }
}
