/*
 * A view model for the settings child window. The constructor copies the auto-login, save-path and
 * toolbar values out of the SoftwareConfiguration singleton and starts a background count of the
 * current user's cache folder. SaveSettings writes the values back, updates the main cloud view's
 * status bar and closes the child window. Three commands handle choosing a save folder, removing
 * the current user's remembered login and deleting the user's cache. All four entry points share
 * clickCount as a re-entry guard.
 */
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.LoginView;
using CloudManagerment;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using ToolHelper.Common;
using ToolHelper.DataBase;

namespace AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel
{
    public class SettingViewModel : ViewModelBase
    {
        private bool isAutoLogin;
        private bool isAlwaysQuerySavePath;
        private bool isChoosedSavePath;
        private string fileSavePath;
        private bool isClearCacheEnabled;
        private bool isShowToolBar;
        private ICommand selectSavePathCommand;
        private ICommand clearLoginDataCommand;
        private ICommand celarUserCacheCommand;

        public bool IsAutoLogin
        {
            get { return isAutoLogin; }
            set
            {
                isAutoLogin = value;
                OnPropertyChanged("IsAutoLogin");
            }
        }

        public bool IsAlwaysQuerySavePath
        {
            get { return isAlwaysQuerySavePath; }
            set
            {
                isAlwaysQuerySavePath = value;
                // Keeps IsChoosedSavePath the inverse of this flag so the two bound choices never
                // both read true; setting IsChoosedSavePath directly does not update this one.
                IsChoosedSavePath = !value;
                OnPropertyChanged("IsAlwaysQuerySavePath");
            }
        }

        public bool IsChoosedSavePath
        {
            get { return isChoosedSavePath; }
            set
            {
                isChoosedSavePath = value;
                OnPropertyChanged("IsChoosedSavePath");
            }
        }

        public string FileSavePath
        {
            get { return fileSavePath; }
            set
            {
                fileSavePath = value;
                OnPropertyChanged("FileSavePath");
            }
        }

        /// <summary>
        /// Combined with the login name in the constructor and read from worker threads. Until that
        /// runs, the empty value makes the size count skip its work.
        /// </summary>
        private string userCachePath = "";
        /// <summary>
        /// Shown until the first background count finishes, and kept if the user's cache folder
        /// does not exist.
        /// </summary>
        private string filesSizeString = "--";

        public string FilesSizeString
        {
            get { return filesSizeString; }
            set
            {
                filesSizeString = value;
                OnPropertyChanged("FilesSizeString");
            }
        }

        public bool IsClearCacheEnabled
        {
            get { return isClearCacheEnabled; }
            set
            {
                isClearCacheEnabled = value;
                OnPropertyChanged("IsClearCacheEnabled");
            }
        }

        public bool IsShowToolBar
        {
            get { return isShowToolBar; }
            set
            {
                isShowToolBar = value;
                OnPropertyChanged("IsShowToolBar");
            }
        }

        public ICommand SelectSavePathCommand
        {
            get { return selectSavePathCommand; }
            set
            {
                selectSavePathCommand = value;
                OnPropertyChanged("SelectSavePathCommand");
            }
        }

        public ICommand ClearLoginDataCommand
        {
            get { return clearLoginDataCommand; }
            set
            {
                clearLoginDataCommand = value;
                OnPropertyChanged("ClearLoginDataCommand");
            }
        }

        public ICommand CelarUserCacheCommand
        {
            get { return celarUserCacheCommand; }
            set
            {
                celarUserCacheCommand = value;
                OnPropertyChanged("CelarUserCacheCommand");
            }
        }

        public SettingViewModel()
        {
            var instance = SoftwareConfiguration.GetInstance();
            IsAutoLogin = instance.isAutoLogin;
            // Goes through the property setter, so IsChoosedSavePath also starts as its inverse.
            IsAlwaysQuerySavePath = instance.isAlwaysQuerySavePath;
            FileSavePath = instance.fileSavePath;
            IsShowToolBar = instance.isShowToolBar;

            SelectSavePathCommand = new RelayCommand(p => { OnSelectSavePathCommand(); });
            ClearLoginDataCommand = new RelayCommand(p => { OnClearLoginDataCommand(); });
            CelarUserCacheCommand = new RelayCommand(p => { OnCelarUserCacheCommand(); });

            userCachePath = CommonTools.GetCachePath();
            // Each login name gets its own subfolder, so measuring and clearing only touch the
            // current user's cache.
            userCachePath = Path.Combine(userCachePath, CloudManager.UserRealInfo.loginName);

            StatisticsCacheSize();
        }

        /// <summary>
        /// Shared busy counter. Each entry point increments it and returns if the result exceeds 1.
        /// The command paths set it back to 0 when their work ends. Example: a first click makes it
        /// 1 and runs; a second click meanwhile makes it 2 and returns; the finished work resets it
        /// to 0.
        /// </summary>
        private int clickCount = 0;

        private void OnCelarUserCacheCommand()
        {
            // The guard is released inside the worker thread after DeleteFolder and after the
            // recount thread has been started, not after the recount finishes.
            if (++clickCount > 1)
            {
                return;
            }
            #region //多线程删除用户缓存文件
            var t2 = new Thread(() =>
            {
                CommonTools.DeleteFolder(userCachePath);
                // Starts a new count. If the folder is gone after deletion, the count does
                // nothing, and the old size text and button state remain.
                StatisticsCacheSize();
                clickCount = 0;
            })
            { Name = "ClearUserCacheDataThread", IsBackground = true };
            t2.Start();
            #endregion
        }
        private void OnClearLoginDataCommand()
        {
            if (++clickCount > 1)
            {
                return;
            }
            // Only the first remembered entry whose UserName equals the current login name is
            // handled. The removal itself is delegated to the sign-in view model, so if the main
            // window has no sign-in view, nothing is removed.
            var UserList = UserLoginDB.getInstence().QueryUserLoginRememberPass();
            if (UserList != null && UserList.Count > 0)
            {
                foreach (var item in UserList)
                {
                    if (item.UserName == CloudManager.UserRealInfo.loginName)
                    {
                        var removeuserModel = new UserModel(item);
                        SigninView signinView = ProgramCaches.getInstence().MainWinView?._signinView;
                        if (signinView != null && signinView.DataContext is SigninViewModel)
                        {
                            SigninViewModel viewodel = signinView.DataContext as SigninViewModel;
                            viewodel.OnRemoveUserCommand(removeuserModel);
                        }
                        break;
                    }
                }
            }
            clickCount = 0;
        }
        private void OnSelectSavePathCommand()
        {
            if (++clickCount > 1)
            {
                return;
            }
            string path = ToolsHelperView.FolderChooseDialog(fileSavePath);
            if (!string.IsNullOrEmpty(path))
            {
                // Picking a folder turns off "always ask", which through the setter marks
                // IsChoosedSavePath true. A cancelled dialog returning null or empty changes
                // nothing.
                IsAlwaysQuerySavePath = false;
                FileSavePath = path;
            }
            clickCount = 0;
        }
        public void SaveSettings()
        {
            if (++clickCount > 1)
            {
                return;
            }
            // Copies the backing fields into the singleton before persisting, so the values edited
            // in this window are the ones saved.
            SoftwareConfiguration instance = SoftwareConfiguration.GetInstance();
            instance.isAutoLogin = isAutoLogin;
            instance.isAlwaysQuerySavePath = isAlwaysQuerySavePath;
            instance.fileSavePath = fileSavePath;
            instance.isShowToolBar = isShowToolBar;

            instance.SaveSettings();

            var cloudView = ProgramCaches.getInstence().MainCloudView;
            if (cloudView != null)
            {
                if (isShowToolBar)
                {
                    // The visible branch updates both the view element and the view model's
                    // StatusBarVisibility; the collapse branch only changes the view element.
                    cloudView.Part_StatusBorder.Visibility = Visibility.Visible;
                    ProgramCaches.getInstence().MainCloudViewModel.StatusBarVisibility = Visibility.Visible;
                }
                else
                {
                    cloudView.Part_StatusBorder.Visibility = Visibility.Collapsed;
                }
            }

            if (IsAutoLogin)
            {
                // The password is recorded only when auto-login is on.
                UserLoginDB.getInstence().RecordUserPassword();
            }
            ChildWindowManager.GetInstance().CloseChildWindow();
        }

        private void StatisticsCacheSize()
        {
            #region//遍历用户缓存文件大小
            Thread thread = new Thread(() =>
            {
                // Leaves the clear button disabled (its initial false) when there is no user cache
                // folder to measure.
                if (!string.IsNullOrEmpty(userCachePath) && Directory.Exists(userCachePath))
                {
                    // Disables clearing while the walk runs, and enables it again once the size
                    // text is set. These property changes are raised from the worker thread.
                    IsClearCacheEnabled = false;
                    var size = StatisticsCacheSize(userCachePath);
                    FilesSizeString = ToolsHelperView.GetByteUnit(size);
                    IsClearCacheEnabled = true;
                }
            })
            { Name = "newThread", IsBackground = true };
            thread.Start();
            #endregion
        }

        /// <summary>
        /// Adds up the lengths of the files directly in path, then recurses into each subdirectory
        /// and adds its total. Example: a folder with files of 100 and 200 bytes and a subfolder
        /// holding a 50-byte file returns 350. The Exists checks skip entries removed between
        /// listing and reading.
        /// </summary>
        private long StatisticsCacheSize(string path)
        {
            long size = 0;
            string[] files = Directory.GetFiles(path);
            if (files != null && files.Count() > 0)
            {
                foreach (var item in files)
                {
                    if (File.Exists(item))
                    {
                        FileInfo fInfo = new FileInfo(item);
                        size += fInfo.Length;
                    }
                }
            }

            string[] paths = Directory.GetDirectories(path);
            if (paths != null && paths.Count() > 0)
            {
                foreach (var item in paths)
                {
                    if (Directory.Exists(item))
                    {
                        size += StatisticsCacheSize(item);
                    }
                }
            }
            return size;
        }
    }
}
