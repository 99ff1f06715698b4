/*
 * Fills a WPF detail side panel with a title image (DetailImage), a title (FileName) and a
 * StackPanel of label/value rows, published through DetailControlData for binding. One of three
 * constructors sets the account name, an optional iCloud account and a cache path. A caller then
 * runs one of three updates: UpdateFileDetail for a single file or folder, UpdateCloudDetail for a
 * whole cloud drive, or UpdateOtherViewDetail for the favorite, history and search pages. Each
 * update builds a new panel from CreateTextBlock rows under a CreateSeparatorLine rule and
 * replaces the previous panel. Files that have no detail thumbnail get one from a background
 * thread, which writes it back on the UI thread only while _currentCloudEnity still holds that
 * file.
 */
using AnyTrans_for_Cloud.iCloud;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.Utilities.Caches;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel;
using AnyTrans_for_Cloud.ViewModel.MenuControlViewModel;
using Clouder;
using CloudManagerment;
using CloudObject.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using ToolHelper;
using ToolHelper.FileNameTools;
using ToolHelper.Common;
using AnyTrans_for_Cloud.Model;

namespace AnyTrans_for_Cloud.ViewModel.RightSlideViewModel
{
    public class InformationViewModel : ViewModelBase
    {
        /// <summary>
        /// The entity the panel currently shows. UpdateFileDetail sets it and UpdateCloudDetail
        /// clears it; the thumbnail thread compares its own entity against it before publishing an
        /// image.
        /// </summary>
        private CloudDetailEntityModel _currentCloudEnity = null;
        #region 属性
        /// <summary>
        /// Set by every constructor from the signed-in login name and a drive id.
        /// </summary>
        private string CurrCachePath = "";
        private string userName = "";
        /// <summary>
        /// When not null, thumbnails are fetched through the iCloud client registered for this
        /// account's CloudDriveId instead of the generic route.
        /// </summary>
        iCloudAccountModel _icloudAccount = null;

        #region 绑定属性
        private ImageSource _detailImage;
        /// <summary>
        /// 图片ImageSource
        /// </summary>
        public ImageSource DetailImage
        {
            get { return _detailImage; }
            set
            {
                _detailImage = value;
                OnPropertyChanged("DetailImage");
            }
        }

        /// <summary>
        /// Root prefixes removed from SysFilePath to build the displayed cloud location; they are
        /// tried in order and the first one found wins.
        /// </summary>
        private string[] _rootPath = new string[] { "/drive/root:", "FOLDER::com.apple.CloudDocs::root" };

        private String _fileName = "";
        /// <summary>
        /// 名称
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        private DateTime? _createTime;
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateTime
        {
            get { return _createTime; }
            set
            {
                _createTime = value;
                OnPropertyChanged("CreateTime");
            }
        }

        private object _detailControlData;
        /// <summary>
        /// 详情控件数据
        /// </summary>
        public object DetailControlData
        {
            get { return _detailControlData; }
            set
            {
                _detailControlData = value;
                OnPropertyChanged("DetailControlData");
            }
        }
        #endregion
        #endregion		

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public InformationViewModel(Cloudbase cloudbase)
        {
            // The name prefers the cloud's own email and falls back to the signed-in user's email.
            // If both are missing it stays empty.
            _icloudAccount = null;
            if (cloudbase != null && cloudbase.Cloud != null)
            {
                userName = cloudbase.Cloud.CloudEmail;
            }
            else if (CloudManager.UserRealInfo != null)
            {
                userName = CloudManager.UserRealInfo.email;
            }
            // A null cloudbase passes a null drive id here through the ?. operator.
            CurrCachePath = CommonTools.GetCacheCloudImagePath(CloudManager.UserRealInfo.loginName, cloudbase?.CloudId);
        }

        public InformationViewModel(iCloudAccountModel cloudAccount)
        {
            // Keeping the account makes GetFileImageSource load thumbnails through the iCloud
            // client.
            _icloudAccount = cloudAccount;
            userName = cloudAccount.CloudName;
            CurrCachePath = CommonTools.GetCacheCloudImagePath(CloudManager.UserRealInfo.loginName, cloudAccount.CloudDriveId);
        }

        public InformationViewModel(string userHistoryName, string cloudbaseId)
        {
            // History entries take the name the caller supplies and have no iCloud account.
            _icloudAccount = null;
            userName = userHistoryName;
            CurrCachePath = CommonTools.GetCacheCloudImagePath(CloudManager.UserRealInfo.loginName, cloudbaseId);
        }
        #endregion

        #region 设置详情数据
        public void UpdateFileDetail(CloudDetailEntityModel cloudEnity)
        {
            // Stored before the thumbnail request starts, so a slow thread compares its result
            // against the newest selection and not an older one.
            _currentCloudEnity = cloudEnity;
            // Sets the list icon right away and may start an asynchronous thumbnail fetch.
            GetFileImageSource(cloudEnity);
            FileName = cloudEnity.FileName;

            StackPanel detailStackPanel = new StackPanel();
            detailStackPanel.Margin = new Thickness(16, 12, 16, 0);
            detailStackPanel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

            // Every detail panel starts with the separator rule, followed by the kind row.
            detailStackPanel.Children.Add(CreateSeparatorLine(new Thickness(0, 24, 0, 12)));
            WrapPanel kindWrapPanel = null;
            // Folders show a localized folder label. Files show the name of their FileType enum
            // value in lower case.
            if (cloudEnity.IsFolder)
            {
                kindWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("List_Header_Name_4"), LanguageResManager.GetResourceValue("DetailView_Information_Detail2"));
            }
            else
            {
                kindWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("List_Header_Name_4"), cloudEnity.FileType.ToString().ToLower());
            }

            detailStackPanel.Children.Add(kindWrapPanel);
            // The contains row appears only when ChildCount is above zero. A count of 1 uses the
            // Item_id_2 text and larger counts use Item_id_1, so 5 gives "5 " followed by the
            // Item_id_1 text.
            if (cloudEnity.ChildCount > 0)
            {
                string childCountString = (cloudEnity.ChildCount).ToString();
                string detailCountText = cloudEnity.ChildCount > 1 ? childCountString + " " + LanguageResManager.GetResourceValue("Item_id_1") : childCountString + " " + LanguageResManager.GetResourceValue("Item_id_2");
                WrapPanel containsWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("DetailView_Information_Contains"), detailCountText);

                if (containsWrapPanel != null)
                {
                    detailStackPanel.Children.Add(containsWrapPanel);
                }
            }

            var sizeString = "";
            // The precomputed size string is used only when the numeric size is zero or negative
            // and the string is not empty. In every other case, including a size of 0 with no
            // string, GetByteUnit formats FileSize.
            if (cloudEnity.FileSize <= 0 && !string.IsNullOrEmpty(cloudEnity.FileSizeString))
            {
                sizeString = cloudEnity.FileSizeString;
            }
            else
            {
                sizeString = ToolsHelperView.GetByteUnit(cloudEnity.FileSize);
            }

            WrapPanel sizeWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("List_Header_Name_2"), sizeString);
            if (sizeWrapPanel != null)
            {
                detailStackPanel.Children.Add(sizeWrapPanel);
            }
            if (cloudEnity.CreateTime != null)
            {
                // Times are shown as 24-hour HH:mm:ss followed by MM/dd/yyyy. The row is omitted
                // when the value is null.
                string createTimeString = Convert.ToDateTime(cloudEnity.CreateTime).ToString("HH:mm:ss MM/dd/yyyy");
                WrapPanel createTimeWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("DetailView_Information_CreateTime"), createTimeString);
                if (createTimeWrapPanel != null)
                {
                    detailStackPanel.Children.Add(createTimeWrapPanel);
                }
            }
            if (cloudEnity.LastTime != null)
            {
                var modifyTime = Convert.ToDateTime(cloudEnity.LastTime).ToString("HH:mm:ss MM/dd/yyyy");
                WrapPanel modifyTimeWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("DetailView_Information_ModifyTime"), modifyTime);
                if (modifyTimeWrapPanel != null)
                {
                    detailStackPanel.Children.Add(modifyTimeWrapPanel);
                }
            }

            // The location row needs a SysFilePath. parentPath starts as "/" and gets what is left
            // after the first matching root prefix is removed. Replace removes every occurrence of
            // that prefix, and Contains matches it anywhere in the path. If no prefix matches,
            // parentPath stays "/".
            if (!string.IsNullOrEmpty(cloudEnity.SysFilePath))
            {
                var parentPath = "/";
                foreach (var path in _rootPath)
                {
                    if (cloudEnity.SysFilePath.Contains(path))
                    {
                        parentPath += cloudEnity.SysFilePath.Replace(path, "");
                        break;
                    }
                }

                // For example, a SysFilePath of exactly "/drive/root:" leaves parentPath as "/",
                // and a file named a.txt gives "/a.txt". Passing false keeps the full path and
                // wraps it instead of cutting it with an ellipsis.
                var CloudLocationPath = System.IO.Path.Combine(parentPath, FileNameTool.GetValidFileName(cloudEnity.FileName));
                WrapPanel CloudLocationPathWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("DetailView_Information_CloudPath"), CloudLocationPath,false);
                if (CloudLocationPathWrapPanel != null)
                {
                    detailStackPanel.Children.Add(CloudLocationPathWrapPanel);
                }
            }
            // Replacing the whole panel raises the change notification, so the bound view swaps in
            // the new rows.
            DetailControlData = detailStackPanel;
        }

        public void UpdateCloudDetail(string cloudbaseID)
        {
            // An empty id returns at once and leaves the current panel as it is.
            if (string.IsNullOrEmpty(cloudbaseID)) return;
            // Cleared so that the id check of a pending file thumbnail thread compares against
            // null instead of the previously shown file.
            _currentCloudEnity = null;
            LeftMenuControlViewModel leftMenuCloudVM = ProgramCaches.getInstence().MenuControlVM;
            // The drive data comes from the cached left-menu view model. Without it the method
            // returns and the old panel stays visible.
            if (leftMenuCloudVM == null || leftMenuCloudVM.MyCloudList == null) return;

            // ToList takes a snapshot of the menu list, and Find returns the first cloud whose
            // guid matches. If none matches, nothing on the panel changes.
            MenuCloudDataMode menuCloudMode = leftMenuCloudVM.MyCloudList.ToList().Find(x => x.CloudGuid == cloudbaseID);

            if (menuCloudMode != null)
            {
                DetailImage = menuCloudMode.CloudIcon;
                FileName = menuCloudMode.CloudDisplayName;


                StackPanel detailStackPanel = new StackPanel();
                detailStackPanel.Margin = new Thickness(16, 12, 16, 0);
                detailStackPanel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                detailStackPanel.Children.Add(CreateSeparatorLine(new Thickness(0, 24, 0, 12)));

                // Drive rows: total size, free size and account email, each formatted the same way
                // as file sizes.
                string totalSizeString = ToolsHelperView.GetByteUnit(menuCloudMode.CloudTotalSize);
                WrapPanel totalSizeWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("DetailView_Information_TotalSize"), totalSizeString);
                if (totalSizeWrapPanel != null)
                {
                    detailStackPanel.Children.Add(totalSizeWrapPanel);
                }

                string freeSizeString = ToolsHelperView.GetByteUnit(menuCloudMode.CloudFreeSize);
                WrapPanel freeSizeWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("DetailView_Information_FreeSize"), freeSizeString);
                if (freeSizeWrapPanel != null)
                {
                    detailStackPanel.Children.Add(freeSizeWrapPanel);
                }

                WrapPanel accountWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("DetailView_Information_Account"), menuCloudMode.CloudEmail);
                if (accountWrapPanel != null)
                {
                    detailStackPanel.Children.Add(accountWrapPanel);
                }

                DetailControlData = detailStackPanel;
            }
        }

        /// <summary>
        /// 其他页面，按FavoriteView格式
        /// </summary>
        public void UpdateOtherViewDetail(object sourceContext)
        {
            // A panel is always built. If the context is none of the handled view models, an empty
            // panel is assigned while DetailImage and FileName keep their old values.
            StackPanel detailStackPanel = new StackPanel();
            detailStackPanel.Margin = new Thickness(16, 12, 16, 0);
            detailStackPanel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;


            if (sourceContext is FavoriteViewModel || sourceContext is HistoryViewModel)
            {
                IEnumerable<CloudDetailEntityModel> cloudDetailProperties = null;
                if (sourceContext is FavoriteViewModel)
                {
                    cloudDetailProperties = (sourceContext as FavoriteViewModel).CloudCurrentDetailList;

                    DetailImage = LanguageResManager.GetImageSourceValue("ATC_Information_Favorite");
                    FileName = LanguageResManager.GetResourceValue("DetailView_Information_Favorite");
                }
                else
                {
                    cloudDetailProperties = (sourceContext as HistoryViewModel).CloudCurrentDetailList;

                    DetailImage = LanguageResManager.GetImageSourceValue("ATC_Information_History");
                    FileName = LanguageResManager.GetResourceValue("DetailView_Information_History");
                }

                // Count() enumerates the sequence. For an empty or null list the title and icon
                // are still set, but the panel stays empty with no separator.
                if (cloudDetailProperties != null && cloudDetailProperties.Count() > 0)
                {
                    detailStackPanel.Children.Add(CreateSeparatorLine(new Thickness(0, 24, 0, 12)));

                    int ItemsCount = cloudDetailProperties.Count();
                    int FolderCount = 0;
                    int FilesCount = 0;

                    WrapPanel allTypeWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("DetailView_Information_Detail1"), ItemsCount.ToString());
                    if (allTypeWrapPanel != null)
                    {
                        detailStackPanel.Children.Add(allTypeWrapPanel);
                    }

                    // The folder row counts IsFolder items, and the files row gets the rest. For
                    // example, 10 items with 3 folders show 3 folders and 7 files; a row whose
                    // count is zero is omitted.
                    var foderItems = cloudDetailProperties.Where(h => h.IsFolder);
                    if (foderItems != null && foderItems.Count() > 0)
                    {
                        FolderCount = foderItems.Count();
                        WrapPanel foderWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("DetailView_Information_Detail2"), FolderCount.ToString());
                        if (foderWrapPanel != null)
                        {
                            detailStackPanel.Children.Add(foderWrapPanel);
                        }
                    }
                    FilesCount = ItemsCount - FolderCount;
                    if (FilesCount > 0)
                    {
                        WrapPanel filesWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("DetailView_Information_Detail3"), FilesCount.ToString());
                        if (filesWrapPanel != null)
                        {
                            detailStackPanel.Children.Add(filesWrapPanel);
                        }
                    }

                    // The time row uses only the first item's CreateTime and is skipped when that
                    // value is null.
                    var validDateItem = cloudDetailProperties.First() as CloudDetailEntityModel;
                    if (validDateItem.CreateTime != null)
                    {
                        var time = (DateTime)validDateItem.CreateTime;
                        WrapPanel timeWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("DetailView_Information_Detail4"), time.ToString("HH:mm:ss MM/dd/yyyy"));
                        if (timeWrapPanel != null)
                        {
                            detailStackPanel.Children.Add(timeWrapPanel);
                        }
                    }
                }

            }
            else if (sourceContext is SearchResultViewModel)
            {
                // Search results show the keyword, search type, search time and duration, then the
                // result counts.
                var contactItem = sourceContext as SearchResultViewModel;
                DetailImage = LanguageResManager.GetImageSourceValue("ATC_Information_Search");
                FileName = LanguageResManager.GetResourceValue("DetailView_Information_Search");

                detailStackPanel.Children.Add(CreateSeparatorLine(new Thickness(0, 24, 0, 12)));
                WrapPanel keyWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("DetailView_Information_Detail5"), contactItem.Keyword);
                if (keyWrapPanel != null)
                {
                    detailStackPanel.Children.Add(keyWrapPanel);
                }

                WrapPanel typeWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("DetailView_Information_Detail6"), contactItem.GetSearchTypeText());
                if (typeWrapPanel != null)
                {
                    detailStackPanel.Children.Add(typeWrapPanel);
                }

                WrapPanel timeWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("DetailView_Information_Detail7"), contactItem.GetSearchTimeText());
                if (timeWrapPanel != null)
                {
                    detailStackPanel.Children.Add(timeWrapPanel);
                }


                string resultString = "";

                StringBuilder stb = new StringBuilder();
                // Duration format: with hours it is hh:mm:ss, so 1 h 2 min 3 s gives "01:02:03".
                // With only minutes it is mm:ss, such as "02:03". Under a minute it is "00:ss",
                // and anything below one second, including zero, shows as "00:01". TimeSpan.Hours
                // excludes whole days.
                if (contactItem.SearchTick.Hours > 0)
                {
                    stb.Append(string.Format("{0:d2}", contactItem.SearchTick.Hours));
                    stb.Append(":");
                    stb.Append(string.Format("{0:d2}", contactItem.SearchTick.Minutes));
                    stb.Append(":");
                    stb.Append(string.Format("{0:d2}", contactItem.SearchTick.Seconds));
                }
                else if (contactItem.SearchTick.Minutes > 0)
                {
                    stb.Append(string.Format("{0:d2}", contactItem.SearchTick.Minutes));
                    stb.Append(":");
                    stb.Append(string.Format("{0:d2}", contactItem.SearchTick.Seconds));
                }
                else
                {
                    stb.Append("00:");
                    if (contactItem.SearchTick.Seconds < 1)
                    {
                        stb.Append("01");
                    }
                    else
                    {
                        stb.Append(string.Format("{0:d2}", contactItem.SearchTick.Seconds));
                    }
                }
                resultString = stb.ToString();
                WrapPanel cmdWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("DetailView_Information_Detail8"), resultString);
                if (cmdWrapPanel != null)
                {
                    detailStackPanel.Children.Add(cmdWrapPanel);
                }

                // Count rows appear only when the search returned at least one item.
                if (contactItem.CloudCurrentDetailList != null && contactItem.CloudCurrentDetailList.Count > 0)
                {
                    
                    /***总个数***/
                    var total = contactItem.CloudCurrentDetailList.Count();
                    WrapPanel totalWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("DetailView_Information_Detail1"), total.ToString());
                    if (totalWrapPanel != null)
                    {
                        detailStackPanel.Children.Add(totalWrapPanel);
                    }


                    // The folder row appears only for Folder and All searches, and the files row
                    // only for All, because Folder is excluded inside this branch. Other search
                    // types show only the total.
                    if (contactItem.SearchType == SearchTypeEnum.Folder || contactItem.SearchType == SearchTypeEnum.All)
                    {
                        int folderCount = 0;
                        var foderItems = contactItem.CloudCurrentDetailList.Where(h => h.IsFolder);
                        if (foderItems != null && foderItems.Count() > 0)
                        {
                            folderCount = foderItems.Count();
                            /***文件夹个数***/
                            WrapPanel folderWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("DetailView_Information_Detail2"), folderCount.ToString());
                            if (folderWrapPanel != null)
                            {
                                detailStackPanel.Children.Add(folderWrapPanel);
                            }
                        }
                        if (contactItem.SearchType != SearchTypeEnum.Folder)
                        {
                            /***文件个数***/
                            int fileCount = total - folderCount;
                            if (fileCount > 0)
                            {
                                WrapPanel fileWrapPanel = CreateTextBlock(LanguageResManager.GetResourceValue("DetailView_Information_Detail3"), fileCount.ToString());
                                if (fileWrapPanel != null)
                                {
                                    detailStackPanel.Children.Add(fileWrapPanel);
                                }
                            }
                        }
                    }
                }
            }
            DetailControlData = detailStackPanel;
        }
        #endregion

        #region 创建详情子控件
        /// <summary>
        /// 创建一行格式
        /// </summary>
        /// <param name="keyName">key</param>
        /// <param name="value">value</param>
        /// <returns Type="WrapPanel"></returns>
        private WrapPanel CreateTextBlock(string keyName, string value, bool isTrimming = true)
        {
            // Each row has an 80-pixel label that ends in a colon and is cut with an ellipsis,
            // plus a 140-pixel value 4 pixels to its right that shows its full text as a tooltip.
            WrapPanel showPathWrapPanel = new WrapPanel() { Margin = new Thickness(0, 5, 0, 5) };
            /****************项目名称****************/
            TextBlock showPropertyNameText = new TextBlock();
            showPropertyNameText.Text = keyName + ":";
            showPropertyNameText.Width = 80;
            showPropertyNameText.Foreground = LanguageResManager.GetBrushValue("ExplainFontColor");
            showPropertyNameText.TextTrimming = TextTrimming.WordEllipsis;
            showPropertyNameText.FontSize = 13;
            showPathWrapPanel.Children.Add(showPropertyNameText);


            /****************项目值****************/
            TextBlock showPropertyDetailText = new TextBlock();
            showPropertyDetailText.Margin = new Thickness(4, 0, 0, 0);
            showPropertyDetailText.Text = value;
            showPropertyDetailText.ToolTip = value;
            showPropertyDetailText.Width = 140;
            showPropertyDetailText.FontSize = 13;
            // With isTrimming, long values end in an ellipsis. Without it they wrap onto further
            // lines of height 20, which the location path uses.
            if (isTrimming)
                showPropertyDetailText.TextTrimming = TextTrimming.WordEllipsis;
            else
            {
                showPropertyDetailText.TextWrapping = TextWrapping.WrapWithOverflow;
                showPropertyDetailText.LineHeight = 20;
            }
            showPathWrapPanel.Children.Add(showPropertyDetailText);

            return showPathWrapPanel;
        }

        /// <summary>
        /// Returns a centered 290-pixel horizontal rule, drawn as a border with only a 1-pixel
        /// bottom edge in the theme's LineColor brush and placed at the given margin.
        /// </summary>
        private Border CreateSeparatorLine(System.Windows.Thickness toThickness)
        {
            return new Border()
            {
                Margin = toThickness,
                BorderBrush = LanguageResManager.GetBrushValue("LineColor"),
                BorderThickness = new Thickness(0, 0, 0, 1),
                SnapsToDevicePixels = true,
                Width = 290,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center
            };
        }
        #endregion

        #region 获取文件Icon
        /// <summary>
        /// 获取文件Icon
        /// </summary>
        /// <param name="cloudEnity">文件实体</param>
        private void GetFileImageSource(CloudDetailEntityModel cloudEnity)
        {
            // The list icon is shown at once as a fallback. Folders stop here and never fetch a
            // thumbnail.
            DetailImage = cloudEnity.IconImage;
            if (cloudEnity.IsFolder)
            {
                return;
            }
            else
            {
                // A detail icon already loaded on the entity is reused without starting a thread.
                if (cloudEnity.DetailIconImage != null)
                {
                    DetailImage = cloudEnity.DetailIconImage;
                }
                else
                {
                    // A new thread runs each time a file without a detail icon is selected, so the
                    // thumbnail download does not block the UI thread.
                    Thread currThumbnialThead = new Thread(delegate ()
                    {
                        CloudImageHelp cloudCache = CloudImageHelp.getInstence();
                        // iCloud accounts fetch through the client registered for their drive id.
                        // Every other account uses the generic detail lookup.
                        if (_icloudAccount != null)
                        {
                            iCloudClient icloudClient = ProgramCaches.getInstence().GetAppleiCloudClient(_icloudAccount.CloudDriveId);
                            cloudCache.GetAppleDriveDetailInfo(cloudEnity, icloudClient, ThumbnailSize.Medium);
                        }
                        else
                        {
                            cloudCache.GetFileDetailInfo(cloudEnity, ThumbnailSize.Medium);
                        }
                        // The image is published only if the fetch produced one and the panel
                        // still shows an entity with the same FileId, so a fast change of
                        // selection does not show the wrong thumbnail.
                        if (_currentCloudEnity?.FileId == cloudEnity.FileId && cloudEnity.DetailIconImage != null)
                        {
                            // Application.Current can be null during shutdown. Otherwise Invoke
                            // runs the assignment synchronously on the UI thread, because
                            // DetailImage is bound to the view.
                            if (Application.Current == null) return;
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                DetailImage = cloudEnity.DetailIconImage;
                            }));
                        }
                        return;
                    });
                    // The thread name helps identify the thumbnail worker while debugging.
                    currThumbnialThead.Name = "GetMediumThumbnialThread";
                    currThumbnialThead.Start();
                }
            }
        }   
        #endregion
    }
}
