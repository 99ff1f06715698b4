/*
 * Runs a keyword search across one or more cloud drives and fills a shared result list as pages of
 * matches arrive. SearchCloudData resets state, records the type, time and keyword from the first
 * requested cloud, subscribes SearchContentCallBack to CloudManager.SearchCallback and starts the
 * search. Each callback filters its page by type and time, turns matches into list entries on the
 * dispatcher thread, asks for further pages where allowed, and marks clouds done in completeCloud.
 * Once every requested cloud is done and none has pages left, the handler unsubscribes, records
 * the elapsed time and raises SearchResultCompletedEvent. StopSearchData and CleanSearchData undo
 * the subscription; RefreshData reruns the last criteria.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.CloudGridView;
using AnyTrans_for_Cloud.View.CustomControl;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudDetailViewModel;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudListViewModel;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;
using AnyTrans_for_Cloud.ViewModel.MenuControlViewModel;
using CloudObject;
using CloudObject.Model;
using ToolHelper.Common;
using CloudManagerment;

namespace AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel
{
    /// <summary>
    /// Detail view model for search results; unlike folder views it has no catalog navigation and
    /// fills CloudCurrentDetailList only from search callbacks.
    /// </summary>
    public class SearchResultViewModel : DetailBaseViewModel
    {
        /// <summary>
        /// 搜索结果完成事件处理器
        /// </summary>
        public delegate void SearchResultCompletedHandler();

        /// <summary>
        /// 搜索结果完成事件
        /// </summary>
        public event SearchResultCompletedHandler SearchResultCompletedEvent;

        /// <summary>
        /// The request currently being served; null before the first search and after
        /// CleanSearchData, which RefreshData and the callback both treat as "nothing to do".
        /// </summary>
        private SearchCloudModel _searchCloud = null;
        /// <summary>
        /// Taken just before the search starts so SearchTick can hold the elapsed time once every
        /// cloud finishes.
        /// </summary>
        private DateTime _startTime;
        private TimeSpan _searchTick;
        private string _keyword = "";
        public TimeSpan SearchTick { get { return _searchTick; } set { _searchTick = value; } }
        public string Keyword { get { return _keyword; } set { _keyword = value; } }
        /// <summary>
        /// Type and time filters copied from the first cloud in the request; all clouds in one
        /// search are filtered with these same values.
        /// </summary>
        private SearchTypeEnum _searchType;
        private SearchTimeEnum _searchTime;
        /// <summary>
        /// Localized "search result" label, used as the prefix of the count text that
        /// SetSearchResultText builds.
        /// </summary>
        private String _searchTips = "";
        public SearchTypeEnum SearchType { get { return _searchType; } set { _searchType = value; } }
        public SearchTimeEnum SearchTime { get { return _searchTime; } set { _searchTime = value; } }
        /// <summary>
        /// Cloud id to menu data for the clouds in the current search, used to stamp icon, display
        /// name and cloud type on each result; clouds the menu does not know are left out.
        /// </summary>
        private Dictionary<string, MenuCloudDataMode> _cloudDict = new Dictionary<string, MenuCloudDataMode>();
        /// <summary>
        /// Cloud ids that have no more pages in the current round; once its count reaches the
        /// number of requested clouds the round is over and the dictionary is cleared.
        /// </summary>
        private Dictionary<string, bool> completeCloud = new Dictionary<string, bool>();

        private string _searchBoxText = null;
        public string SearchBoxText
        {
            get { return _searchBoxText; }
            set
            {
                _searchBoxText = value;
                OnPropertyChanged("SearchBoxText");
            }
        }

        /// <summary>
        /// Sets up the search view's header: a root node labelled with the search tip and no cloud
        /// id becomes both the parent node and the expanded folder, so the breadcrumb shows the
        /// search label instead of a cloud path. Toolbar buttons are bound last, after the node
        /// exists.
        /// </summary>
        public SearchResultViewModel()
        {
            InitNoDataControl();
            NavCatalogVisibility = Visibility.Collapsed;
            NavTipsTextVisibility = Visibility.Visible;
            HeaderTypeVisibility = Visibility.Visible;
            HeaderSourceVisibility = Visibility.Visible;
            CloudDetailEntityModel cloudParentNode = new CloudDetailEntityModel() { IsRootNode = true, MenuIcon = "", FileNameKey = "Menu_SearchData_Tips", FileName = LanguageResManager.GetResourceValue("Menu_SearchData_Tips"), CloudIdentifyId = "" };
            this.CloudParentNode = cloudParentNode;
            currentExpandedFolder = cloudParentNode;
            BindingToolMenuButton();
        }

        public SearchControl SearchControlView;

        /// <summary>
        /// Builds the empty-state control for "search with no cloud drive" on the dispatcher
        /// thread; when no WPF Application is running the control is not created.
        /// </summary>
        public override void InitNoDataControl()
        {
            if (Application.Current == null) return;
            App.Current.Dispatcher.Invoke((Action)(() =>
            {
                NoDataView = new AnyTrans_for_Cloud.View.CustomControl.NoDataControl(ListViewSourceTypeEnum.SearchDataFromNoCloudDrive, default(CloudEnum));
            }));
        }

        /// <summary>
        /// 绑定工具栏按钮
        /// </summary>
        public override void BindingToolMenuButton()
        {
            // Builds the button set for the search view first, so the loop below can attach
            // commands to the cached buttons it produced.
            CreateButtonItems(ViewEnum.SearchResultView);
            if (cachesToolBtnList != null && cachesToolBtnList.Count > 0)
            {
                foreach (var toolButton in cachesToolBtnList)
                {
                    // Each button gets its own command and CanExecute predicate, with the button
                    // captured per iteration so a click is routed by that button's ButtonType.
                    toolButton.ClickCommand = new RelayCommand(p => OnClickCommand(toolButton), OnToolButtonCanExecute(toolButton));
                }
            }
            CreateToolBtnVarDifFile(ToolBtnShowEnum.Default, false);
            RefreshCommand = new RelayCommand(p => Refresh());
        }

        /// <summary>
        /// Builds the CanExecute predicate for one button: every button is disabled while a refresh
        /// or a search is running; Sync additionally needs at least one selected result, and all
        /// other buttons are enabled otherwise.
        /// </summary>
        private Predicate<object> OnToolButtonCanExecute(ToolButtonModel toolButton)
        {
            Predicate<object> result = (s) =>
            {
                bool tempResult = true;

                if (this.isRefresh || this.isLoadingData)
                {
                    tempResult = false;
                    return tempResult;
                }

                switch (toolButton.ButtonType)
                {
                    case ToolButtonEnum.Sync:
                        tempResult = false;
                        if (CloudCurrentDetailList != null && CloudCurrentDetailList.Count > 0
                            && CloudCurrentDetailList.FirstOrDefault(p => p.IsSelected) != null)
                        {
                            tempResult = true;
                        }
                        break;
                }
                return tempResult;
            };
            return result;
        }

        /// <summary>
        /// Does nothing on purpose: the search view has no folder to load, so opening an entity
        /// does not replace the result list.
        /// </summary>
        public override void LoadCloudData(CloudDetailEntityModel currentEntityModel, bool isAnimatino = true) { }

        /// <summary>
        /// 以同样的条件重新搜索
        /// </summary>
        public override void RefreshData()
        {
            if (_searchCloud == null || this.isLoadingData) return;
            SearchControlView?._searchDataControl?.AnimationSearchOperation(true);
            // The cloud entries are copied into a new request because SearchCloudData calls
            // CleanSearchData, which empties the old request's SearchClouds list; passing the old
            // request would leave nothing to search. Only the five criteria fields are copied, so
            // paging and stop flags are not carried over.
            SearchCloudData(new SearchCloudModel { SearchClouds = _searchCloud.SearchClouds.Select(s => new SearchCloudDrive { CloudId = s.CloudId, SearchText = s.SearchText, SearchType = s.SearchType, SearchTime = s.SearchTime, Limit = s.Limit }).ToList() });
        }

        /// <summary>
        /// Routes a toolbar click by button type; isSingleCommand is passed through to download and
        /// favorite handling.
        /// </summary>
        private void OnClickCommand(ToolButtonModel toolButton, bool isSingleCommand = false)
        {
            switch (toolButton.ButtonType)
            {
                case ToolButtonEnum.Download:
                    DownLoadToPC(isSingleCommand);
                    break;
                case ToolButtonEnum.ShowInfo:
                    this.ShowDetailInfo(this, false);
                    break;
                case ToolButtonEnum.Share:
                    if (SelectedFileNode != null)
                    {
                        // When CheckItemInCloudIsLost returns true the selected item is shared;
                        // otherwise a notice is shown whose text depends on whether the item is a
                        // folder or a file.
                        if (CloudDataHelp.CheckItemInCloudIsLost(SelectedFileNode))
                        {
                            MoreFunctionManager.ShareCloudData(SelectedFileNode, false);
                        }
                        else
                        {
                            string cwTitle = LanguageResManager.GetResourceValue("CWTitle_HistoryOperation");
                            string cwOperation;
                            if (SelectedFileNode.IsFolder)
                            {
                                cwOperation = LanguageResManager.GetResourceValue("CWTip_HistoryFolderOperation");
                            }
                            else
                            {
                                cwOperation = LanguageResManager.GetResourceValue("CWTip_HistoryFileOperation");
                            }
                            ToolsHelperView.OpenConfirmWindow(null, ButtonTypeEnum.IKnown, cwTitle, cwOperation);
                        }
                        
                    }
                    break;
                case ToolButtonEnum.Sync:
                    // Sync needs at least one selected result; with none selected the user gets a
                    // notice and nothing is synced.
                    if (CloudCurrentDetailList == null) return;
                    var tempObj = CloudCurrentDetailList.Where(c => c.IsSelected);
                    if (tempObj == null || tempObj.Count() == 0)
                    {
                        string cwOperation = LanguageResManager.GetResourceValue("CWTip_FileTransferNotSelect");
                        ToolsHelperView.OpenConfirmWindow(null, ButtonTypeEnum.Ok, cwOperation, "");
                        return;
                    }
                    TBSyncData();
                    break;
                case ToolButtonEnum.Collect:
                    AddFavoriteData(isSingleCommand);
                    break;
            }
        }

        /// <summary>
        /// Looks up a cloud's menu data through the program cache; returns null when the menu view
        /// model is not yet set or does not know the id.
        /// </summary>
        private MenuCloudDataMode GetCloudInfo(string cloudId)
        {
            MenuCloudDataMode cloudInfo = null;
            ProgramCaches caches = ProgramCaches.getInstence();
            if (caches.MenuControlVM != null)
            {
                cloudInfo = caches.MenuControlVM.GetCloudBaseData(cloudId);
            }
            return cloudInfo;
        }

        public void SearchCloudData(SearchCloudModel searchCloud)
        {
            // A null request or one made while a search is still loading is ignored, so only one
            // search runs at a time; a request with no clouds is also ignored and leaves the
            // loading flag unchanged.
            if (searchCloud == null || this.isLoadingData) return;

            if (searchCloud.SearchClouds != null && searchCloud.SearchClouds.Count > 0)
            {
                // The loading flag is set before cleaning so tool buttons and RefreshData are
                // blocked for the whole search.
                this.isLoadingData = true;
                // Clears results, the cloud map, the old request and any earlier callback
                // subscription before the new request is stored.
                CleanSearchData();
                String cloudName = "";
                _searchCloud = searchCloud;
                // The first cloud's type, time and keyword stand for the whole search;
                // FiltrationSearchResult and the tip texts read these fields.
                this._searchType = searchCloud.SearchClouds[0].SearchType;
                this._searchTime = searchCloud.SearchClouds[0].SearchTime;
                this._keyword = searchCloud.SearchClouds[0].SearchText;
                // With one cloud the tip uses that cloud's display name (empty when the cloud is
                // unknown); with several it uses the "all clouds" label. Either way known clouds
                // are cached in _cloudDict for stamping results.
                if (searchCloud.SearchClouds.Count == 1)
                {
                    cloudName = searchCloud.SearchClouds[0].CloudId;
                    MenuCloudDataMode cloudModel = GetCloudInfo(cloudName);
                    CreateSearchResultTips(cloudModel == null ? "" : cloudModel.CloudDisplayName);
                    if (cloudModel != null && !_cloudDict.ContainsKey(cloudName))
                    {
                        _cloudDict.Add(cloudName, cloudModel);
                    }
                }
                else
                {
                    CreateSearchResultTips(LanguageResManager.GetResourceValue("SearchControl_AllCloud"));
                    foreach (var searchCloudInfo in searchCloud.SearchClouds)
                    {
                        MenuCloudDataMode cloudInfo = GetCloudInfo(searchCloudInfo.CloudId);

                        if (cloudInfo != null && !_cloudDict.ContainsKey(searchCloudInfo.CloudId))
                        {
                            _cloudDict.Add(searchCloudInfo.CloudId, cloudInfo);
                        }
                    }
                }
                // Completion tracking starts empty for each new search so a previous search's
                // finished clouds do not end this one early.
                if (this.completeCloud == null)
                {
                    this.completeCloud = new Dictionary<string, bool>();
                }
                else
                {
                    this.completeCloud.Clear();
                }
                this.NavTipText = _searchTips;
                // Shows the "searching" text with the keyword, e.g. keyword "report" gives the
                // resource text, a space, "report" and five dots.
                SearchBoxText = string.Format("{0} {1}.....", LanguageResManager.GetResourceValue("SearchControl_SearchingText"), _keyword);
                _startTime = DateTime.Now;
                // Subscribing just before SearchText means callbacks for this request reach
                // SearchContentCallBack; CleanSearchData removed any earlier handler, so the
                // handler is added once per search.
                CloudManager.SearchCallback += new Action<CloudObject.EventHandler.SearchEventHandler>(SearchContentCallBack);
                CloudManager.SearchText(searchCloud);
            }
        }

        /// <summary>
        /// Maps the stored search type to its localized label; All and any unlisted value fall back
        /// to the first type label.
        /// </summary>
        public string GetSearchTypeText()
        {
            string text = "";
            switch (_searchType)
            {
                case SearchTypeEnum.Video:
                    text = LanguageResManager.GetResourceValue("SearchControl_Type6");
                    break;
                case SearchTypeEnum.Offce:
                    text = LanguageResManager.GetResourceValue("SearchControl_Type3");
                    break;
                case SearchTypeEnum.Folder:
                    text = LanguageResManager.GetResourceValue("SearchControl_Type5");
                    break;
                case SearchTypeEnum.Music:
                    text = LanguageResManager.GetResourceValue("SearchControl_Type4");
                    break;
                case SearchTypeEnum.Picture:
                    text = LanguageResManager.GetResourceValue("SearchControl_Type2");
                    break;
                default:
                    text = LanguageResManager.GetResourceValue("SearchControl_Type1");
                    break;

            }
            return text;
        }

        /// <summary>
        /// Maps the stored time range to its localized label; All and any unlisted value fall back
        /// to the first time label.
        /// </summary>
        public string GetSearchTimeText()
        {
            string text = "";
            switch (_searchTime)
            {
                case SearchTimeEnum.ToDay:
                    text = LanguageResManager.GetResourceValue("SearchControl_Time2");
                    break;
                case SearchTimeEnum.Yestday:
                    text = LanguageResManager.GetResourceValue("SearchControl_Time3");
                    break;
                case SearchTimeEnum.Week:
                    text = LanguageResManager.GetResourceValue("SearchControl_Time4");
                    break;
                case SearchTimeEnum.Month:
                    text = LanguageResManager.GetResourceValue("SearchControl_Time5");
                    break;
                default:
                    text = LanguageResManager.GetResourceValue("SearchControl_Time1");
                    break;
            }
            return text;
        }

        /// <summary>
        /// Sets _searchTips to the localized "search result" label; if the resource lookup throws,
        /// the previous value of _searchTips stays.
        /// </summary>
        private void CreateSearchResultTips(String cloudName)
        {
            string searchTimeText = GetSearchTimeText();
            string searchTypeText = GetSearchTypeText();
            try
            {

                this._searchTips = LanguageResManager.GetResourceValue("SearchControl_SearchingResult");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Serializes callbacks so result adding, paging requests and completion bookkeeping for
        /// one page finish before the next page is handled.
        /// </summary>
        object lockSearch = new object();

        /// <summary>
        /// Handles one page of results for one cloud. Events not produced by a text search are
        /// ignored, as are events that arrive when no search request is stored.
        /// </summary>
        private void SearchContentCallBack(CloudObject.EventHandler.SearchEventHandler model)
        {
            if (model == null || _searchCloud == null || _searchCloud.SearchClouds == null) return;

            if (model.FromSearchText)
            {
                lock (lockSearch)
                {
                    MenuCloudDataMode cloudModel = null;
                    // Cloud data may be missing when the menu did not know the cloud; results are
                    // then added without cloud type, icon or name.
                    if (this._cloudDict.ContainsKey(model.CouldId))
                    {
                        cloudModel = this._cloudDict[model.CouldId];
                    }
                    // Filters by the stored type and time before anything reaches the list; a null
                    // or empty filtered page adds nothing.
                    List<FileInformation> searchFiles = FiltrationSearchResult(model.FileList);
                    if (searchFiles != null && searchFiles.Count > 0)
                    {
                        if (Application.Current == null) return;
                        // Results are added on the dispatcher thread because
                        // CloudCurrentDetailList is the list the view shows; the animation is
                        // stopped once the first non-empty page arrives.
                        App.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            foreach (FileInformation file in searchFiles)
                            {
                                if (file == null) continue;
                                CloudDetailEntityModel tempCloudUIModelFromWeb = CreateCloudUIModelFromWeb(file, model.CouldId);
                                if (cloudModel != null)
                                {
                                    tempCloudUIModelFromWeb.CloudType = cloudModel.CloudType;
                                }
                                tempCloudUIModelFromWeb.BelongViewType = ViewEnum.SearchResultView;
                                this.CloudCurrentDetailList.Add(tempCloudUIModelFromWeb);
                            }
                            this.SearchControlView?._searchDataControl?.AnimationSearchOperation(false);
                        }));

                        // Updates the count text after each added page, so it grows as pages
                        // arrive.
                        SetSearchResultText();
                    }

                    // An error ends paging for that cloud. Otherwise, when the cloud reports a
                    // next page, the next page is requested unless the cloud is Box, whose further
                    // pages are not requested here.
                    SearchCloudDrive searchCloud = _searchCloud.SearchClouds.Find(s => s.CloudId == model.CouldId);
                    if (model.IsError)
                    {
                        if (searchCloud != null && searchCloud.CloudId == model.CouldId)
                        {
                            searchCloud.IsNextPage = false;
                        }
                    }
                    else if (searchCloud != null && searchCloud.IsNextPage && (cloudModel == null || cloudModel.CloudType != CloudEnum.Box))
                    {
                        CloudManager.SearchCloudText(searchCloud);
                    }

                    // A cloud with no next page, or whose id is not in the request, is marked
                    // done; a repeated event for the same cloud just sets the flag again, so it is
                    // counted once.
                    if (searchCloud == null || !searchCloud.IsNextPage)
                    {
                        if (this.completeCloud == null) this.completeCloud = new Dictionary<string, bool>();
                        if (!this.completeCloud.ContainsKey(model.CouldId))
                        {
                            this.completeCloud.Add(model.CouldId, true);
                        }
                        else
                        {
                            this.completeCloud[model.CouldId] = true;
                        }
                    }
                }

                // Runs after every callback. When all requested clouds are done the loading flag
                // is cleared and the count text refreshed; if no cloud still has a next page the
                // search is finished, the elapsed time is stored, the handler is removed and
                // SearchResultCompletedEvent fires. The done set is then cleared for the next
                // round.
                if (this.completeCloud.Count >= this._searchCloud.SearchClouds.Count)
                {
                    this.isLoadingData = false;
                    if (Application.Current == null) return;
                    App.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        this.SearchControlView?._searchDataControl?.AnimationSearchOperation(false);
                    }));
                    SetSearchResultText();
                    SearchCloudDrive nextSearchCloud = _searchCloud.SearchClouds.Find(s => s.IsNextPage);
                    if (nextSearchCloud == null)
                    {
                        DateTime now = DateTime.Now;
                        this.SearchTick = now.Subtract(_startTime);
                        CloudManager.SearchCallback -= new Action<CloudObject.EventHandler.SearchEventHandler>(SearchContentCallBack);
                        if (SearchResultCompletedEvent != null)
                        {
                            this.SearchResultCompletedEvent();
                        }
                    }
                    this.completeCloud.Clear();
                }
            }
        }

        /// <summary>
        /// 对搜索结果根据类型和时间进行过滤
        /// </summary>
        /// <param name="searchFiles"></param>
        /// <returns></returns>
        private List<FileInformation> FiltrationSearchResult(List<FileInformation> searchFiles)
        {
            if (this._searchType == SearchTypeEnum.All && this._searchTime == SearchTimeEnum.All)
            {
                return searchFiles;
            }
            List<FileInformation> result = FiltrationFileType(searchFiles);
            if (result != null && result.Count > 0)
            {
                result = FiltrationTime(result);
            }
            return result;
        }

        /// <summary>
        /// 对时间进行过滤
        /// </summary>
        /// <param name="searchFiles"></param>
        /// <returns></returns>
        private List<FileInformation> FiltrationTime(List<FileInformation> searchFiles)
        {
            if (_searchTime == SearchTimeEnum.All)
            {
                return searchFiles;
            }

            List<FileInformation> result = new List<FileInformation>();
            foreach (var item in searchFiles)
            {
                if (String.IsNullOrEmpty(item.LastModifiedDateTime))
                {
                    continue;
                }
                DateTime time, now = DateTime.Now;
                if (!DateTime.TryParse(item.LastModifiedDateTime, out time))
                {
                    continue;
                }
                int datediff = DateDiff(time, now);
                if (_searchTime == SearchTimeEnum.ToDay)
                {
                    if (datediff == 0 && now.Year == time.Year && now.Month == time.Month && now.Day == time.Day)
                    {
                        result.Add(item);
                    }
                }
                else if (_searchTime == SearchTimeEnum.Yestday)
                {
                    if (time.Date == now.Date.AddDays(-1))
                    {
                        result.Add(item);
                    }
                }
                else if (_searchTime == SearchTimeEnum.Week)
                {
                    if (datediff <= 7)
                    {
                        result.Add(item);
                    }
                }
                else if (_searchTime == SearchTimeEnum.Month)
                {
                    if (datediff <= 30)
                    {
                        result.Add(item);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the whole days between two times regardless of order, because Duration makes the
        /// difference positive; e.g. 30 hours apart gives 1.
        /// </summary>
        private int DateDiff(DateTime DTStart, DateTime DTCurrent)
        {
            TimeSpan start = new TimeSpan(DTStart.Ticks);
            TimeSpan end = new TimeSpan(DTCurrent.Ticks);
            TimeSpan t = start.Subtract(end).Duration();
            return t.Days;
        }

        /// <summary>
        /// 对搜索结果文件夹类型过滤
        /// </summary>
        /// <param name="searchFiles"></param>
        /// <returns></returns>
        private List<FileInformation> FiltrationFileType(List<FileInformation> searchFiles)
        {
            if (searchFiles == null || searchFiles.Count == 0) return null;
            List<FileInformation> result = new List<FileInformation>();
            switch (_searchType)
            {
                case SearchTypeEnum.Folder:
                    result = searchFiles.FindAll(s => s.IsFolder == true);
                    break;
                case SearchTypeEnum.Video:
                    foreach (var item in searchFiles)
                    {
                        if (ToolsHelperView.GetFileType(ToolHelper.FileNameTools.FileNameTool.GetFileExtension(item.FileName)) == FileTypeEnum.Video)
                        {
                            result.Add(item);
                        }
                    }
                    break;
                case SearchTypeEnum.Music:
                    foreach (var item in searchFiles)
                    {
                        FileTypeEnum temp = ToolsHelperView.GetFileType(ToolHelper.FileNameTools.FileNameTool.GetFileExtension(item.FileName));
                        if (temp == FileTypeEnum.Audio || temp == FileTypeEnum.Record)
                        {
                            result.Add(item);
                        }
                    }
                    break;
                case SearchTypeEnum.Picture:
                    foreach (var item in searchFiles)
                    {
                        if (ToolsHelperView.GetFileType(ToolHelper.FileNameTools.FileNameTool.GetFileExtension(item.FileName)) == FileTypeEnum.Image)
                        {
                            result.Add(item);
                        }
                    }
                    break;
                case SearchTypeEnum.Offce:
                    foreach (var item in searchFiles)
                    {
                        if (ToolsHelperView.CheckFileTypeIsDocument(ToolHelper.FileNameTools.FileNameTool.GetFileExtension(item.FileName)))
                        {
                            result.Add(item);
                        }
                    }
                    break;
                default:
                    result = searchFiles;
                    break;
            }
            return result;
        }

        /// <summary>
        /// 设置搜索结果信息
        /// </summary>
        private void SetSearchResultText()
        {
            // Counts files, folders and all items in the current list; with nothing in the list
            // the method returns and the searching text stays as it is.
            int fileCount = 0, folderCount = 0, itemCount = 0;
            if (this.CloudCurrentDetailList != null && this.CloudCurrentDetailList.Count > 0)
            {
                itemCount = this.CloudCurrentDetailList.Count;
                var fileItems = this.CloudCurrentDetailList.Where(c => !c.IsFolder);
                if (fileItems != null && fileItems.Count() > 0)
                {
                    fileCount = fileItems.Count();
                }
                var folderItems = this.CloudCurrentDetailList.Where(c => c.IsFolder);
                if (folderItems != null && folderItems.Count() > 0)
                {
                    folderCount = folderItems.Count();
                }
            }
            if (fileCount == 0 && folderCount == 0) return;

            StringBuilder searchInfo = new StringBuilder();
            searchInfo.Append(this._searchTips);
            searchInfo.Append(": ");
            // The count shown follows the search type: media and office types show the file count,
            // Folder the folder count, All the total. E.g. 3 files and 2 folders under All give
            // the tip label, ": " and "5" with the plural label; under Video with only folders it
            // gives "0" with the singular label.
            switch (_searchType)
            {
                case SearchTypeEnum.Video:
                case SearchTypeEnum.Offce:
                case SearchTypeEnum.Picture:
                case SearchTypeEnum.Music:
                    searchInfo.Append(CreateSearchItemsText(fileCount));
                    break;
                case SearchTypeEnum.Folder:
                    searchInfo.Append(CreateSearchItemsText(folderCount));
                    break;
                default:
                    searchInfo.Append(CreateSearchItemsText(itemCount));
                    break;
            }

            this.NavTipText = searchInfo.ToString();
        }

        /// <summary>
        /// Joins a count with the plural item label when above 1 and the singular label otherwise,
        /// including 0.
        /// </summary>
        private string CreateSearchItemsText(int itemCount)
        {
            StringBuilder searchInfo = new StringBuilder();
            searchInfo.Append(itemCount);
            searchInfo.Append(" ");
            if (itemCount > 1)
            {
                searchInfo.Append(LanguageResManager.GetResourceValue("Item_id_2"));
            }
            else
            {
                searchInfo.Append(LanguageResManager.GetResourceValue("Item_id_1"));
            }
            return searchInfo.ToString();
        }

        /// <summary>
        /// Turns one search hit into a list entry tagged with its cloud id. Convert.ToDateTime
        /// gives DateTime.MinValue for a null creation time and throws on text it cannot parse; the
        /// last-modified time is set only when present.
        /// </summary>
        protected CloudDetailEntityModel CreateCloudUIModelFromWeb(FileInformation item, String cloudId)
        {
            Model.CloudDetail.CloudDetailEntityModel model = new Model.CloudDetail.CloudDetailEntityModel()
            {
                ParentID = item.ParentId,
                FileId = item.FileId,
                FileName = item.FileName,
                DocumentId = item.DropboxId,
                FileSize = item.FileSize,
                IsFolder = item.IsFolder,
                CreateTime = Convert.ToDateTime(item.CreatedDateTime),
                SysFilePath = item.FilePath,
                ChildCount = item.ChildCount,
                CloudIdentifyId = cloudId
            };
            if (!string.IsNullOrEmpty(item.LastModifiedDateTime))
            {
                model.LastTime = Convert.ToDateTime(item.LastModifiedDateTime);
            }
            // Icon, display name and type come from the cached menu data when the cloud is known.
            if (this._cloudDict != null && this._cloudDict.ContainsKey(cloudId))
            {
                MenuCloudDataMode cloudModel = this._cloudDict[cloudId];
                model.CloudIcon = cloudModel.CloudIcon;
                model.CloudDisplayName = cloudModel.CloudDisplayName;
                model.CloudType = cloudModel.CloudType;
            }
            // For files the MIME type is tried first and the extension is used only when that
            // yields UnKnow; the extension is stored in upper case, e.g. "mp4" becomes "MP4".
            // Folders always get the Folder type.
            if (!model.IsFolder)
            {
                var fileExt = ToolHelper.FileNameTools.FileNameTool.GetFileExtension(model.FileName);
                FileTypeEnum fileType = FileTypeEnum.UnKnow;
                if (!String.IsNullOrEmpty(item.MimeType))
                {
                    fileType = FileMimeTypeHelper.GetInstence().GetFileTypeEnum(item.MimeType);
                }
                if (fileType == FileTypeEnum.UnKnow)
                {
                    fileType = ToolsHelperView.GetFileType(fileExt);
                }
                model.FileType = fileType;
                if (!string.IsNullOrEmpty(fileExt))
                {
                    model.FileExtension = fileExt.ToUpper();
                }
            }
            else
            {
                model.FileType = FileTypeEnum.Folder;
            }
            // Runs last, once type, extension and cloud fields are filled in.
            model.GetFileIConCommon();
            return model;
        }

        /// <summary>
        /// 停止搜索
        /// </summary>
        public void StopSearchData()
        {
            this.isLoadingData = false;
            if (_searchCloud != null)
            {
                _searchCloud.StopSearch = true;
            }
            // Removing with a new delegate works because delegates compare equal by target and
            // method.
            CloudManager.SearchCallback -= new Action<CloudObject.EventHandler.SearchEventHandler>(SearchContentCallBack);
            if (this.SearchResultCompletedEvent != null)
            {
                this.SearchResultCompletedEvent();
            }
        }

        /// <summary>
        /// 清理搜索信息
        /// </summary>
        public void CleanSearchData()
        {
            if (Application.Current == null) return;
            App.Current.Dispatcher.Invoke((Action)(() =>
            {
                CloudManager.SearchCallback -= new Action<CloudObject.EventHandler.SearchEventHandler>(SearchContentCallBack);
                if (this._cloudDict != null)
                {
                    this._cloudDict.Clear();
                }
                // The old request's cloud list is emptied before the reference is dropped, which
                // is why RefreshData must copy the entries before calling SearchCloudData.
                if (this._searchCloud != null && this._searchCloud.SearchClouds != null)
                {
                    this._searchCloud.SearchClouds.Clear();
                    this._searchCloud = null;
                }
                if (this.CloudCurrentDetailList != null)
                {
                    this.CloudCurrentDetailList.Clear();
                }
            }));
        }
    }
}
