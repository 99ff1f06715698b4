/*
 * Backs the page for adding cloud services: it builds a catalog of addable clouds grouped by
 * category and mirrors the user's connected clouds kept by the shared left menu view model in
 * ProgramCaches. The constructor subscribes to the menu's MyCloudList changes and its refresh
 * event, builds the categories, then shows the my-cloud category. Catalog entries come from the
 * menu's CategoryCloud server data, or from a built-in default list when that data is missing or
 * empty. Each entry's command either opens the iCloud login child window or starts binding through
 * CloudManager.BindCloud, whose result arrives through LocalServerListener's callBackTaskEvent.
 * Removing a connected cloud asks for confirmation, deletes on a background thread, and updates
 * the menu on the UI dispatcher.
 */
using AnyTrans_for_Cloud.Utilities;
using ToolHelper.Common;
using ToolHelper.DataBase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.ViewModel.MenuControlViewModel;
using GoogleTracing;
using AnyTrans_for_Cloud.View.ChildWindow.iCloudView;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel.iCloudControlViewModel;
using CloudManagerment.Utility;
using CloudManagerment;
using Clouder;
using CloudManagerment.Model;
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.View.ChildWindow;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel;

namespace AnyTrans_for_Cloud.ViewModel.CloudViewModel
{
    public class AddControlViewModel : LeftMenuControlViewModel 
    {
        /// <summary>
        /// Holds the authorization window opened by OpenAuthorizedComfirmWindow. The bind callback
        /// closes it on success and then sets it to null, so a non-null value means an
        /// authorization dialog is still pending.
        /// </summary>
        private ChildWindowModel childWindowModel;

        #region 数据绑定
        /// <summary>
        /// Filled by CreateDefaultCloudClassify and CreateMyCloudCategory. When server categories
        /// exist, only the my-cloud category is added here, and the server entries go straight into
        /// CloudDataList.
        /// </summary>
        private ObservableCollection<CloudClassifyMode> _cloudClassifyList = new ObservableCollection<CloudClassifyMode>();
        /// <summary>
        /// 资源分类
        /// </summary>
        public ObservableCollection<CloudClassifyMode> CloudClassifyList
        {
            get { return _cloudClassifyList; }
            set { _cloudClassifyList = value; this.OnPropertyChanged("CloudClassifyList"); }
        } 

        /// <summary>
        /// Flat list of addable cloud entries, created lazily and null until first needed. Merges
        /// of server data skip any CloudType already present. SwitchClassifyCloud replaces the
        /// whole content when a non-my-cloud category is picked.
        /// </summary>
        private ObservableCollection<CloudDataMode> _cloudDataList;
        /// <summary>
        /// 显示的云盘数据
        /// </summary>
        public ObservableCollection<CloudDataMode> CloudDataList
        {
            get { return _cloudDataList; }
            set { _cloudDataList = value; this.OnPropertyChanged("CloudDataList");}
        } 


        /// <summary>
        /// Holds the same MenuCloudDataMode instances as the menu's MyCloudList, with a hidden
        /// 10-high spacer item added at each end by SwitchClassifyCloud.
        /// </summary>
        private ObservableCollection<MenuCloudDataMode> _addViewMyCloudList = new ObservableCollection<MenuCloudDataMode>();
        /// <summary>
        /// 我的云盘资源
        /// </summary>
        public ObservableCollection<MenuCloudDataMode> AddViewMyCloudList
        {
            get { return _addViewMyCloudList; }
            set { _addViewMyCloudList = value; this.OnPropertyChanged("AddViewMyCloudList"); }
        } 
        #endregion

        /// <summary>
        /// The order matters here. The menu events are hooked first, so later changes are mirrored.
        /// InitCloudClassify then fills the lists, and switching to my-cloud last fills
        /// AddViewMyCloudList for the first view.
        /// </summary>
        public AddControlViewModel()
        {
            ProgramCaches program = ProgramCaches.getInstence();
            if (program.MenuControlVM != null)
            {
                LeftMenuControlViewModel menuVM = program.MenuControlVM;

                //菜单栏添加页面选择
                menuVM.AddRadioChecked = true;
                // When the menu has no MyCloudList yet, no change handler is attached, so later
                // additions to that list are not mirrored here.
                if (menuVM.MyCloudList != null)
                {
                    //注册我的云盘数据的变化
                    menuVM.MyCloudList.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(MyCloudList_CollectionChanged);
                }
                //注册云盘列表更新事件
                menuVM.RefreshCloudsCallbackEvent += LeftMenuVM_RefreshCloudsCallbackEvent;
            }

            //初始化分类数据
            InitCloudClassify();

            // For the my-cloud branch, SwitchClassifyCloud reads only CategoryEnum, so a bare
            // CloudClassifyMode with that one value set is enough.
            CloudClassifyMode classifyMode = new CloudClassifyMode();
            classifyMode.CategoryEnum = CloudCategoryEnum.mycloud;
            SwitchClassifyCloud(classifyMode);
        }

        /// <summary>
        /// Runs when the menu view model refreshes its clouds. If categories were already built,
        /// each of the five server categories is merged into CloudDataList, adding only new cloud
        /// types. If no categories exist, the full InitCloudClassify runs instead. Nothing happens
        /// without a menu view model, and the merge is skipped while CategoryCloud is null.
        /// </summary>
        void LeftMenuVM_RefreshCloudsCallbackEvent()
        {
            ProgramCaches program = ProgramCaches.getInstence();
            if (program.MenuControlVM != null)
            {
                LeftMenuControlViewModel menuVM = program.MenuControlVM;
                // A non-empty CloudClassifyList means initialization already ran, so the data is
                // merged rather than rebuilt.
                if (CloudClassifyList != null && CloudClassifyList.Count > 0)
                {
                    if (menuVM.CategoryCloud == null)
                    {
                        return;
                    }
                    List<CloudClassifyMode> cloudModeList = CloudClassifyList.ToList();                 
                    CategoryCloudData categoryCloud = menuVM.CategoryCloud;
                    if (categoryCloud != null)
                    {
                        //更新 流行云盘数据
                        UpdateCloudClassifyList(CloudCategoryEnum.popular, categoryCloud.popular);
                        //更新 个人云盘数据
                        UpdateCloudClassifyList(CloudCategoryEnum.personal, categoryCloud.personal);
                        //更新 应用云盘数据
                        UpdateCloudClassifyList(CloudCategoryEnum.application, categoryCloud.application);
                        //更新 商业云盘数据
                        UpdateCloudClassifyList(CloudCategoryEnum.business, categoryCloud.business);
                        //更新 其他云盘数据
                        UpdateCloudClassifyList(CloudCategoryEnum.other, categoryCloud.other);

                    }
                }
                else
                {
                    InitCloudClassify();
                }
            }
        }

        /// <summary>
        /// Converts the drives through CreateAddCloudMode and appends only entries whose CloudType
        /// is not yet listed. For example, a list holding Dropbox and GoogleDrive that receives
        /// Dropbox and OneDrive gains only OneDrive. Null or empty input, or no running
        /// Application, returns without change.
        /// </summary>
        private void UpdateCloudClassifyList(CloudCategoryEnum cloudCategory, List<CloudDriveData> cloudDrive)
        {
           
            if (cloudDrive == null || cloudDrive.Count == 0)
            {
                return;
            }
            //根据后台返回数据，添加分类列表下的内容
            if (Application.Current == null)
            {
                return;
            }
            // Dispatcher.Invoke is synchronous, so the merge is finished on the UI thread before
            // this method returns to the refresh handler.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                List<CloudDataMode> addCloudMode = CreateAddCloudMode(cloudDrive);
                if (addCloudMode != null && addCloudMode.Count > 0)
                {
                    if (CloudDataList != null && CloudDataList.Count > 0)
                    {
                        //添加不存在的
                        foreach (CloudDataMode cloudMode in addCloudMode)
                        {
                            // Duplicates are matched by CloudType alone, so a same-type entry from
                            // a later category is dropped even if its display name differs.
                            CloudDataMode findMode = CloudDataList.FirstOrDefault(p => p.CloudType == cloudMode.CloudType);
                            if (findMode == null)
                            {
                                CloudDataList.Add(cloudMode);
                            }
                        }
                    }
                    else
                    {
                        if (CloudDataList == null)
                        {
                            CloudDataList = new ObservableCollection<CloudDataMode>();
                        }
                        foreach (CloudDataMode cloudMode in addCloudMode)
                        {
                            CloudDataList.Add(cloudMode);
                        }
                    }
                }
            }));
        }

        #region 创建分类数据
        /// <summary>
        /// Returns null for every category except popular and personal, so any caller must handle a
        /// null result.
        /// </summary>
        private CloudDataMode CreateiCloudModel(CloudCategoryEnum cloudCategory)
        {
            CloudDataMode iCloudMode = null;
            if (cloudCategory == CloudCategoryEnum.popular || cloudCategory == CloudCategoryEnum.personal)
            {
                iCloudMode = new CloudDataMode();

                iCloudMode.AddCommand = new RelayCommand(
                    (param) =>
                    {
                        OnAddiCloudCommand();
                    });
                iCloudMode.AddCount = 0;
                iCloudMode.CloudDisplayName = "iCloud";
                iCloudMode.AuthorizationName = "icloud";
                iCloudMode.CloudType = CloudDataHelp.GetCloudEnum("icloud");
                iCloudMode.CloudIcon = CloudDataHelp.CreatCloudIcon(iCloudMode.CloudType, Enumeration.CloudIConSize.size_68);
            }
            return iCloudMode;
        }

        /// <summary>
        /// Returns true only when the server data has at least one drive across its five lists.
        /// Otherwise it builds the default categories as a side effect and returns false. For
        /// example, all five lists null gives a total of 0, so the defaults are created and false
        /// is returned.
        /// </summary>
        private bool CheckIsCreateDefaultClassify(CategoryCloudData categoryCloud)
        {
            if (categoryCloud == null)
            {
                CreateDefaultCloudClassify();
                return false;
            }
            int popular = categoryCloud.popular != null ? categoryCloud.popular.Count : 0;
            int personal = categoryCloud.personal != null ? categoryCloud.personal.Count : 0;
            int application = categoryCloud.application != null ? categoryCloud.application.Count : 0;
            int business = categoryCloud.business != null ? categoryCloud.business.Count : 0;
            int other = categoryCloud.other != null ? categoryCloud.other.Count : 0;

            if ((popular + personal + application + business + other) <= 0)
            {
                CreateDefaultCloudClassify();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds two fixed categories: personal from RecommendCloudList and application from
        /// SocialList. Each entry is added both to its category's own CloudDataList and to the flat
        /// CloudDataList, so the same instance appears in both lists. The initial AddCount is 0
        /// because no server user counts are available.
        /// </summary>
        private void CreateDefaultCloudClassify()
        {
            if (CloudDataList == null)
            {
                CloudDataList = new ObservableCollection<CloudDataMode>();
            }
            List<string> cloudNameList = CloudDataHelp.RecommendCloudList.ToList();
            //个人云盘
            CloudClassifyMode personalMode = new CloudClassifyMode();
            personalMode.ClassifyNameKey = "AddCloud_Classify_Personal";
            personalMode.ClassifyName = LanguageResManager.GetResourceValue("AddCloud_Classify_Personal");
            personalMode.CategoryEnum = CloudCategoryEnum.personal;
            personalMode.CloudDataList = new List<CloudDataMode>();
            foreach (string cloudName in cloudNameList)
            {
                CloudDataMode cloudMode = new CloudDataMode();
                // This is an exact, case-sensitive match on the display name "iCloud". That entry
                // opens the iCloud login window instead of the generic authorization flow.
                if (cloudName == "iCloud")
                {
                    cloudMode.AddCommand = new RelayCommand(
                                (param) =>
                                {
                                    OnAddiCloudCommand();
                                });
                }
                else 
                {
                    // cloudMode is declared inside the loop body, so each lambda captures its own
                    // entry rather than the last one.
                    cloudMode.AddCommand = new RelayCommand(
                        (param) =>
                        {
                            OnAddCommand(cloudMode);
                        });
                }
                cloudMode.CloudDisplayName = cloudName;
                cloudMode.AddCount = 0;
                // The display name doubles as the authorization name. OnCommonCloudAuthorized
                // lowercases it before passing it to CloudManager.BindCloud.
                cloudMode.AuthorizationName = cloudName;
                cloudMode.CloudType = CloudDataHelp.GetCloudEnum(cloudName);
                cloudMode.CloudIcon = CloudDataHelp.CreatCloudIcon(cloudMode.CloudType, Enumeration.CloudIConSize.size_68);
                personalMode.CloudDataList.Add(cloudMode);
                CloudDataList.Add(cloudMode);
            }
            CloudClassifyList.Add(personalMode);

            List<string> socialList = CloudDataHelp.SocialList.ToList();
            //app 社交云盘
            CloudClassifyMode appMode = new CloudClassifyMode();
            appMode.ClassifyNameKey = "AddCloud_Classify_App";
            appMode.ClassifyName = LanguageResManager.GetResourceValue("AddCloud_Classify_App");
            appMode.CategoryEnum = CloudCategoryEnum.application;
            appMode.CloudDataList = new List<CloudDataMode>();
            foreach (string cloudName in socialList)
            {
                CloudDataMode cloudMode = new CloudDataMode();
                cloudMode.AddCommand = new RelayCommand(
                            (param) =>
                            {
                                OnAddCommand(cloudMode);
                            });
                cloudMode.CloudDisplayName = cloudName;
                cloudMode.AddCount = 0;
                cloudMode.AuthorizationName = cloudName;
                cloudMode.CloudType = CloudDataHelp.GetCloudEnum(cloudName);
                cloudMode.CloudIcon = CloudDataHelp.CreatCloudIcon(cloudMode.CloudType, Enumeration.CloudIConSize.size_68);
                appMode.CloudDataList.Add(cloudMode);
                CloudDataList.Add(cloudMode);
            }
            CloudClassifyList.Add(appMode);
        }

        /// <summary>
        /// Builds the catalog and then appends the my-cloud category. It does nothing when the menu
        /// view model is not yet cached.
        /// </summary>
        public void InitCloudClassify()
        {
            ProgramCaches program = ProgramCaches.getInstence();
            if (program.MenuControlVM == null)
            {
                return;
            }
            // The condition below short-circuits. When CloudDataList already has entries,
            // CheckIsCreateDefaultClassify is not called and no defaults are built. When the
            // server data is empty, that check builds the defaults itself, returns false, and the
            // per-category loading is skipped.
            CategoryCloudData categoryCloud = program.MenuControlVM.CategoryCloud;

            //服务器无分类数据时使用默认分类
            if ((CloudDataList == null || CloudDataList.Count == 0) && CheckIsCreateDefaultClassify(categoryCloud))
            {
                //流行、个人、应用、商业、其他
                CreateCloudCategory(categoryCloud.popular, CloudCategoryEnum.popular);
                // Each call merges into the same flat list, so a cloud type listed under popular
                // is not added again under personal or any later category.
                CreateCloudCategory(categoryCloud.personal, CloudCategoryEnum.personal);
                CreateCloudCategory(categoryCloud.application, CloudCategoryEnum.application);
                CreateCloudCategory(categoryCloud.business, CloudCategoryEnum.business);
                CreateCloudCategory(categoryCloud.other, CloudCategoryEnum.other);
            }


            //我的云盘
            CreateMyCloudCategory();
        }

        /// <summary>
        /// Runs on the caller's thread without the dispatcher, unlike UpdateCloudClassifyList.
        /// Entries whose CloudType is already in CloudDataList are skipped.
        /// </summary>
        private void CreateCloudCategory(List<CloudDriveData> cloudDrive, CloudCategoryEnum categoryEnum)
        {
            List<CloudDataMode> addCloudMode = CreateAddCloudMode(cloudDrive);
            if (addCloudMode != null && addCloudMode.Count > 0)
            {
                if (CloudDataList == null)
                {
                    CloudDataList = new ObservableCollection<CloudDataMode>();
                }
                foreach (CloudDataMode cloudMode in addCloudMode)
                {
                    CloudDataMode findMode = CloudDataList.FirstOrDefault(p => p.CloudType == cloudMode.CloudType);
                    if (findMode == null)
                    {
                        CloudDataList.Add(cloudMode);
                    }
                }
            }
        }

        /// <summary>
        /// Maps each drive's service string to a CloudEnum and creates entries only for the seven
        /// listed types. AmazonS3, AzureStorage, Other and any unlisted value produce nothing. It
        /// returns null for null or empty input, but an empty list when no drive matched. Display
        /// name, user count and authorization name come straight from the server record.
        /// </summary>
        private List<CloudDataMode> CreateAddCloudMode(List<CloudDriveData> cloudDrive)
        {
            if (cloudDrive == null || cloudDrive.Count == 0)
            {
                return null;
            }

            List<CloudDataMode> addCloudList = new List<CloudDataMode>();
            foreach (CloudDriveData drive in cloudDrive)
            {
                CloudEnum cloudType = CloudDataHelp.GetCloudEnum(drive.service);
                switch (cloudType)
                {
                    case CloudEnum.Box:
                    case CloudEnum.Dropbox:
                    case CloudEnum.GoogleDrive:
                    case CloudEnum.OneDrive:
                    case CloudEnum.pCloud:
                    case CloudEnum.Yandex:
                    case CloudEnum.iCloud:
                        CloudDataMode cloudMode = new CloudDataMode();
                        // The command is chosen by the raw service string, not by cloudType. Only
                        // the exact value "icloud" opens the iCloud login window.
                        if (drive.service == "icloud")
                        {
                            cloudMode.AddCommand = new RelayCommand(
                                (param) =>
                                {
                                    OnAddiCloudCommand();
                                });
                        }
                        else 
                        {
                            cloudMode.AddCommand = new RelayCommand(
                                (param) =>
                                {
                                    OnAddCommand(cloudMode);
                                });
                        }
                        cloudMode.CloudDisplayName  = drive.name;
                        // The server's user count is shown as AddCount, unlike the default
                        // entries, which start at 0.
                        cloudMode.AddCount = drive.users;
                        cloudMode.AuthorizationName = drive.service;
                        cloudMode.CloudType = cloudType;
                        cloudMode.CloudIcon = CloudDataHelp.CreatCloudIcon(cloudMode.CloudType, Enumeration.CloudIConSize.size_68);
                        addCloudList.Add(cloudMode);
                        break;
                    case CloudEnum.AmazonS3:
                    case CloudEnum.AzureStorage:
                    case CloudEnum.Other:                
                        break;
                }
            }
            return addCloudList;
        }

        /// <summary>
        /// The my-cloud category has no CloudDataList of its own. Its content comes from
        /// AddViewMyCloudList in SwitchClassifyCloud. The category is added on the UI thread and
        /// skipped when no Application is running.
        /// </summary>
        private void CreateMyCloudCategory()
        {
            CloudClassifyMode cloudMode = new CloudClassifyMode();
            cloudMode.ClassifyNameKey = "AddCloud_Classify_My";
            cloudMode.ClassifyName = LanguageResManager.GetResourceValue("AddCloud_Classify_My");
            cloudMode.CategoryEnum = CloudCategoryEnum.mycloud;
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    CloudClassifyList.Add(cloudMode);
                }));
        }

        /// <summary>
        /// 切换云盘分类
        /// </summary>
        public void SwitchClassifyCloud(CloudClassifyMode cloudMode)
        {
            // The my-cloud branch rebuilds AddViewMyCloudList from the menu. Every other category
            // replaces CloudDataList with that category's own entries.
            if (cloudMode.CategoryEnum == CloudCategoryEnum.mycloud)//我的云盘
            {
                //清空旧数据
                if (AddViewMyCloudList != null)
                {
                    AddViewMyCloudList.Clear();
                }
                else
                {
                    AddViewMyCloudList = new ObservableCollection<MenuCloudDataMode>();
                }
                //赋值新数据
                ProgramCaches program = ProgramCaches.getInstence();
                if (program.MenuControlVM != null)
                {
                    LeftMenuControlViewModel menuVM = program.MenuControlVM;
                    if (menuVM.MyCloudList != null)
                    {
                        // The hidden spacer items give the list padding at the top and bottom.
                        // With three connected clouds, the list holds five items.
                        MenuCloudDataMode beginMenuCloud = new MenuCloudDataMode();
                        beginMenuCloud.ItemHeight = 10;
                        beginMenuCloud.ItemVisibility = Visibility.Hidden;
                        AddViewMyCloudList.Add(beginMenuCloud);
                        foreach (MenuCloudDataMode myCloud in menuVM.MyCloudList)
                        {
                            // This overwrites RemoveCommand on the menu's shared instances, so
                            // removal from this page goes through this view model's confirmation
                            // dialog.
                            myCloud.RemoveCommand = new RelayCommand(
                                (param) =>
                                {
                                    OnRemoveCommand(myCloud);
                                });
                            AddViewMyCloudList.Add(myCloud);
                        }
                        MenuCloudDataMode overMenuCloud = new MenuCloudDataMode();
                        overMenuCloud.ItemHeight = 10;
                        overMenuCloud.ItemVisibility = Visibility.Hidden;
                        AddViewMyCloudList.Add(overMenuCloud);
                    }
                }
            }
            else
            {
                //清空旧数据
                if (CloudDataList != null && CloudDataList.Count > 0)
                {
                    // The flat list is cleared and refilled from the chosen category. Entries
                    // merged from other categories disappear until that category is shown again.
                    CloudDataList.Clear();
                }
                else if (CloudDataList == null)
                {
                    CloudDataList = new ObservableCollection<CloudDataMode>();
                }
                //赋值新数据
                if (cloudMode.CloudDataList != null && cloudMode.CloudDataList.Count > 0)
                {
                    foreach (CloudDataMode cloudData in cloudMode.CloudDataList)
                    {
                        CloudDataList.Add(cloudData);
                    }
                }
            }
        }

        /// <summary>
        /// An item without a CloudGuid is ignored, and that includes iCloud items. RemoveCloud runs
        /// only when the confirmation window reports a true result.
        /// </summary>
        private void OnRemoveCommand(MenuCloudDataMode cloudData)
        {
            if (cloudData == null || string.IsNullOrEmpty(cloudData.CloudGuid))
            {
                return;
            }
            string title = string.Format(LanguageResManager.GetResourceValue("CWTitle_RemoveCloud"), cloudData.CloudDisplayName);
            string content = LanguageResManager.GetResourceValue("CWTip_RemoveCloud");
            ChildWindowModel childWindowModel = new ChildWindowModel();
            childWindowModel.WindowClosedEvent += (bool result) =>
            {
                if (result)
                {
                    RemoveCloud(cloudData);
                }
            };
            ToolsHelperView.OpenConfirmWindow(childWindowModel, Enumeration.ButtonTypeEnum.YesNO, title, content);
        }

        /// <summary>
        /// Deletion runs on a named background thread, and the menu item is disabled while it
        /// works. iCloud accounts are deleted from iCloudDB by CloudId, and other clouds through
        /// CloudManager.DeleteCloud by CloudGuid. On success, the unbind notification is sent, the
        /// menu entry is removed on the UI thread, and success is tracked. On failure, the item is
        /// re-enabled, the failure is tracked and an error dialog is shown.
        /// </summary>
        public void RemoveCloud(MenuCloudDataMode cloudData)
        {
            Thread thread = new Thread(new ThreadStart(() =>
            {
                string showName = cloudData.CloudRealName;
                string email = cloudData.CloudEmail;
                cloudData.IsCloudMenuEnabled = false;
                bool result = false;
                string cloudGuid = "";
                if (cloudData.CloudType == CloudEnum.iCloud)
                {
                    // An iCloud item without an iCloudAccount leaves result false, so it takes the
                    // failure path.
                    if (cloudData.iCloudAccount != null)
                    {
                        cloudGuid = cloudData.iCloudAccount.CloudId.ToString();
                        result = iCloudDB.getInstence().DeleteiCloudData(cloudData.iCloudAccount.CloudId);
                    }
                }
                else
                {
                    cloudGuid = cloudData.CloudGuid;
                    result = CloudManager.DeleteCloud(cloudGuid);
                }

                if (result)
                {
                    string cloudTag = cloudData.CloudType.ToString();
                    if (!string.IsNullOrEmpty(cloudGuid))
                    {
                        // For iCloud, the notification carries the CloudId string, while the menu
                        // removal below uses CloudGuid.
                        RadioNotification.GetInstence().OnUnbindCloudEvent(cloudGuid);
                    }
                    // Without a running Application, the thread ends here, after the deletion and
                    // notification but before the menu update and success tracking.
                    if (Application.Current == null)
                    {
                        return;
                    }
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        LeftMenuControlViewModel menuVM = ProgramCaches.getInstence().MenuControlVM;
                        if (menuVM != null)
                        {
                            menuVM.OnRemoveMyCloud(cloudData.CloudGuid);
                        }
                        cloudData.IsCloudMenuEnabled = true;
                        // Invoke is synchronous, so the captured cloudData is null afterwards. The
                        // tracking call below uses only the email and cloudTag copied earlier.
                        cloudData = null;
                    }));
                    //Google Analytics
                    TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.manageCloud, EventAction.deleteCloudAction, string.Format(LableParameters.SuccessParametLable, email), DimensionsHelper.GetDimensionsDict(cloudTag), false);
                    return;

                }
                //Google Analytics
                if (cloudData.CloudType == CloudEnum.iCloud)
                {
                    TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.manageCloud, EventAction.deleteCloudAction, string.Format(LableParameters.FailedLable, "-1", "Remove iCloud database error."), DimensionsHelper.GetDimensionsDict(CloudEnum.iCloud.ToString()), false);
                }
                else
                {
                    TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.manageCloud, EventAction.deleteCloudAction, string.Format(LableParameters.FailedLable, CloudManager.LastErrorCode, CloudManager.LastErrors), DimensionsHelper.GetDimensionsDict(cloudData.CloudType.ToString()), false);
                }
                
                cloudData.IsCloudMenuEnabled = true;
                string tipTitle = LanguageResManager.GetResourceValue("CWTitle_RemoveCloudFailed");
                string tipContent = string.Format(LanguageResManager.GetResourceValue("CWTip_RemoveCloudFailed"), cloudData.CloudDisplayName);
                ToolsHelperView.OpenConfirmWindow(null, Enumeration.ButtonTypeEnum.Ok, tipTitle, tipContent);
            }));
            thread.Name = "RemoveCloudThread";
            thread.Start();
        }

        /// <summary>
        /// Adding a cloud from the catalog first shows the authorization confirmation window, not
        /// the binding itself.
        /// </summary>
        private void OnAddCommand(CloudDataMode cloudData)
        {
            OnCommonCloudAuthorized(cloudData, true);
        }

        /// <summary>
        /// Skips the confirmation window and starts binding at once.
        /// </summary>
        public void ReOpenCloudAuthorized(CloudDataMode cloudData)
        {
            OnCommonCloudAuthorized(cloudData, false);
        }

        /// <summary>
        /// iCloud is added through its own login control, shown as a child window with false as the
        /// second argument. It does not use the CloudManager binding flow.
        /// </summary>
        public void OnAddiCloudCommand()
        {
            iCLoudLoginControl iCloudAddControl = new iCLoudLoginControl();
            iCLoudLoginViewModel iCloudAddViewModel = new iCLoudLoginViewModel(iCloudAddControl);
            iCloudAddControl.DataContext = iCloudAddViewModel;
            ChildWindowManager.GetInstance().OpenChildWindow(iCloudAddControl, false);
        }

        /// <summary>
        /// An empty authorization name shows a failure dialog and records an "AuthName Null"
        /// failure. With isOpenWaitWindow set, only the confirmation window opens. Otherwise,
        /// binding starts on a thread-pool thread with the lowercased name, and the result comes
        /// back through the listener callback.
        /// </summary>
        private void OnCommonCloudAuthorized(CloudDataMode cloudData, bool isOpenWaitWindow)
        {
            //添加对应的授权窗口
            ProgramCaches program = ProgramCaches.getInstence();

            string authName = !string.IsNullOrEmpty(cloudData.AuthorizationName) ? cloudData.AuthorizationName.ToLower() : "";
            if (string.IsNullOrEmpty(authName))
            {
                string title = LanguageResManager.GetResourceValue("CWTitle_AddCloudFailed");
                string tipContent = LanguageResManager.GetResourceValue("CWTip_AddCloudFailed");
                ToolsHelperView.OpenConfirmWindow(null, ButtonTypeEnum.Ok, title, tipContent);
                TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.manageCloud, EventAction.addCloudAction, string.Format(LableParameters.FailedLable, "-1", "AuthName Null"), DimensionsHelper.GetDimensionsDict(authName), false);
                return;
            }
            if (isOpenWaitWindow)
            {
                OpenAuthorizedComfirmWindow(cloudData);
                return;
            }

            // The handler is removed before it is added, so repeated bind attempts leave exactly
            // one subscription and the callback runs once per result.
            ThreadPool.QueueUserWorkItem((para) =>
            {
                //添加相关事件
                LocalServerListener.Instence().callBackTaskEvent -= AddControlViewModel_callBackTaskEvent;
                LocalServerListener.Instence().callBackTaskEvent += AddControlViewModel_callBackTaskEvent;
                CloudManager.BindCloud(authName);
            });
        }

        /// <summary>
        /// Unsubscribes first, so each bind attempt is handled once. An empty payload is ignored
        /// without tracking. CloudListenCallBack parses the payload and fills basecloud, which
        /// supplies the email and service used in the failure tracking.
        /// </summary>
        void AddControlViewModel_callBackTaskEvent(string obj)
        {
            LocalServerListener.Instence().callBackTaskEvent -= AddControlViewModel_callBackTaskEvent;
            if (!string.IsNullOrEmpty(obj))
            {
                Cloudbase basecloud = null;
                bool result = CloudManager.CloudListenCallBack(obj, out basecloud);
                string email = "";
                string authName = "";
                if (basecloud != null && basecloud.Cloud != null)
                {
                    email = basecloud.Cloud.CloudEmail;
                    authName = basecloud.Cloud.CloudService;
                }
                if (result)
                {
                    if (Application.Current == null)
                    {
                        return;
                    }
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // If the authorization window is still open, it is closed and the field
                        // cleared, and the direct RefreshMyCloudList call below is skipped. The
                        // refresh runs here only when no such window is pending.
                        if (childWindowModel != null)
                        {
                            childWindowModel.OnWindowClosedEvent(null, false);
                            childWindowModel = null;
                            return;
                        }

                        //刷新列表
                        ProgramCaches program = ProgramCaches.getInstence();
                        if (program.MenuControlVM != null)
                        {
                            program.MenuControlVM.RefreshMyCloudList();
                        }
                    }));
                }
                else
                {
                    // A failed parse of the callback is tracked with code -2 and the service name,
                    // if basecloud supplied one. No dialog is shown.
                    TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.manageCloud, EventAction.addCloudAction, string.Format(LableParameters.FailedLable, "-2", "Binding cloud unknown error"), DimensionsHelper.GetDimensionsDict(authName), false);

                }
            }
        }

        /// <summary>
        /// Mirrors additions and removals in the menu's MyCloudList into AddViewMyCloudList on the
        /// UI thread. Added items get a RemoveCommand bound to this view model and are appended
        /// after the trailing spacer. A Reset, as raised by ObservableCollection.Clear, carries
        /// neither NewItems nor OldItems, so it is not mirrored.
        /// </summary>
        void MyCloudList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (Application.Current == null)
            {
                return;
            }
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    foreach (object item in e.NewItems)
                    {
                        if (item is MenuCloudDataMode)
                        {
                            MenuCloudDataMode menuCloud = item as MenuCloudDataMode;
                            //重新绑定事件
                            menuCloud.RemoveCommand = new RelayCommand((param) =>
                            {
                                OnRemoveCommand(menuCloud);
                            });
                            AddViewMyCloudList.Add(menuCloud);
                        }
                    }
                }));
            }

            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    foreach (object item in e.OldItems)
                    {
                        if (item is MenuCloudDataMode)
                        {
                            MenuCloudDataMode menuCloud = item as MenuCloudDataMode;
                            AddViewMyCloudList.Remove(menuCloud);
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Builds the authorization window on the UI thread and stores its model in
        /// childWindowModel, so the bind callback can close it. AuthorizedViewModel receives this
        /// view model along with the chosen cloud. Closing the window refreshes the menu's cloud
        /// list whatever the result, and the window is opened with true as the second argument.
        /// </summary>
        public void OpenAuthorizedComfirmWindow(CloudDataMode cloudData)
        {
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ProgramCaches program = ProgramCaches.getInstence();
                childWindowModel = new ChildWindowModel();
                AuthorizedControl authControl = new AuthorizedControl(childWindowModel);
                AuthorizedViewModel authVM = new AuthorizedViewModel(cloudData, this);
                authControl.DataContext = authVM;
                childWindowModel.ContentControl = authControl;
                childWindowModel.WindowClosedEvent += (bool result) =>
                {
                    //刷新列表
                    if (program.MenuControlVM != null)
                    {
                        program.MenuControlVM.RefreshMyCloudList();
                    }
                };

                ChildWindowManager.GetInstance().OpenChildWindow(childWindowModel, true);
            }));
        }
        #endregion
    }
}
