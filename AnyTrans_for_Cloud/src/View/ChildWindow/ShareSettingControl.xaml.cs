/*
 * Runs the share dialog for one cloud file. On open it either creates a default share link on a
 * background thread or, in modify mode, loads an existing share's settings into the controls. The
 * created or loaded item is held in currentShareItem, which the save, invite, copy and third-party
 * share handlers read. A create panel slides left to reveal the settings for VIP accounts and
 * slides back again, while buttonClickCount debounces the slide, save and invite actions and is
 * cleared when their animation or worker thread ends. Worker threads call CloudManager and send
 * results back through the application dispatcher; status tips slide in and out of flyGrid keyed
 * by a guid, and invite addresses are entered as removable chips in BoxPanel.
 */
using AnyTrans_for_Cloud.Validation;
using CloudManagerment;
using CloudManagerment.Model;
using CloudObject;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace AnyTrans_for_Cloud.View.ChildWindow
{
    /// <summary>
    /// ShareSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class ShareSettingControl : UserControl
    {
        /// <summary>
        /// Loading view shown over the dialog while the default link is being created; OpenLoading
        /// sets it and CloseLoading stops and clears it.
        /// </summary>
        private LoadingWinControl.LoadingControl loadingControl;
        /// <summary>
        /// Public or private choice, read in CreateButton_Click from the Tag of typeComboBox's
        /// selected item ("1" means public) and used to pick the flags passed to ShareModify.
        /// </summary>
        private bool isPublic = true;
        /// <summary>
        /// Becomes true once a default share link has been created. It sends Escape to the
        /// slide-back and Return to the invite handler, and CommonBackMethod clears it when its
        /// slide-back animation ends.
        /// </summary>
        private bool isShareSuccess = false;
        private bool isShareModify = false;
        /// <summary>
        /// Set from the chosen item's Tag by timeLimitChose, or -1 when the tag does not parse as
        /// an integer.
        /// </summary>
        private int expireLimit = -1;
        /// <summary>
        /// Set by downloadCountChose in the same way, with -1 for a tag that is not an integer.
        /// </summary>
        private int downloadCount = -1;
        /// <summary>
        /// Public so the hosting window can be assigned from outside; while it is null, the cancel
        /// and close buttons do nothing.
        /// </summary>
        public ShareWindow shareWindowObject = null;
        /// <summary>
        /// The share being shown and edited: the passed item in modify mode, or a model built from
        /// the ShareCreate result. The save, settings and invite handlers return early while it is
        /// null.
        /// </summary>
        private Model.CloudDetail.CloudDetailEntityModel currentShareItem = null;
        /// <summary>
        /// The item the dialog was opened for. Its ids feed ShareCreate, and its ShareLink is the
        /// fallback for third-party sharing.
        /// </summary>
        private Model.CloudDetail.CloudDetailEntityModel sourceCloudDetail = null;
        /// <summary>
        /// Upper bound compared with BoxPanel's child count; once the count reaches it, the email
        /// input is disabled.
        /// </summary>
        private readonly int inviteCount = 11;
        /// <summary>
        /// Debounce counter shared by several handlers. Each guarded handler increments it and
        /// proceeds only when the result is 1; it returns to 0 when the animation or worker thread
        /// that was started finishes.
        /// </summary>
        private int buttonClickCount = 0;
        public Controls.FontButtonControl refreshBtn;
        /// <summary>
        /// Read-only password box created by CreateShareTextPanel, kept so Grid_MouseUp can move
        /// focus away from it.
        /// </summary>
        private TextBox textBoxVal = null;

        /// <summary>
        /// In create mode the main button reads Complete and a share link is requested at once. In
        /// modify mode the passed item is already a share, so it becomes currentShareItem directly
        /// and its settings are loaded without calling ShareCreate.
        /// </summary>
        public ShareSettingControl(Model.CloudDetail.CloudDetailEntityModel cloudDetailItem, bool isModify = false)
        {
            InitializeComponent();

            this.FontFamily = Utilities.ProgramCaches.getInstence().GlobalFont;
            fileIcon.Source = Utilities.CloudDataHelp.GetFileTypeImage(cloudDetailItem.FileType, "img");
            txtTitle.Text = cloudDetailItem.FileName;
            txtTitle.ToolTip = txtTitle.Text;
            this.sourceCloudDetail = cloudDetailItem;

            this.isShareModify = isModify;
            // Escape and Return pressed in the child window arrive through this shared notifier
            // event and are handled by ShareSettingControl_ChildWindowKeyDownEvent.
            Utilities.RadioNotification.GetInstence().ChildWindowKeyDownEvent += ShareSettingControl_ChildWindowKeyDownEvent;
            if (!this.isShareModify)//不是修改
            {
                btnComplete.Content = Utilities.LanguageResManager.GetResourceValue("Button_CompleteBtn");
                CreateDeaultShareLink();
            }
            else
            {
                btnComplete.Content = Utilities.LanguageResManager.GetResourceValue("Button_Close");
                this.currentShareItem = cloudDetailItem;
                this.InitModifyValue();
            }
        }

        /// <summary>
        /// Chooses the action by state. After a link exists, Escape slides the panel back and
        /// Return sends invites; otherwise Escape closes the child window and Return saves the
        /// settings. Passing null sender and args works because none of these handlers reads them.
        /// </summary>
        void ShareSettingControl_ChildWindowKeyDownEvent(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (this.isShareSuccess)
                {
                    this.BackButton_Click(null, null);
                }
                else
                {
                    Utilities.ChildWindowManager.GetInstance().CloseChildWindow();
                }
            }
            else if (e.Key == Key.Return)
            {
                if (this.isShareSuccess)
                {
                    invateBtn_Click(null, null);
                }
                else
                {
                    this.CreateButton_Click(null, null);
                }
            }
        }
        /// <summary>
        /// The custom placement callback is registered once the control has loaded, so the VIP
        /// popup opened by ShareSettingBtn_Click is positioned by PopupCustomCallBack.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            PopupVipSetting.Placement = System.Windows.Controls.Primitives.PlacementMode.Custom;
            PopupVipSetting.CustomPopupPlacementCallback += PopupCustomCallBack;
        }

        /// <summary>
        /// Places the popup 12 units above its target, with its bottom edge at minus the popup
        /// height minus 12.
        /// </summary>
        private System.Windows.Controls.Primitives.CustomPopupPlacement[] PopupCustomCallBack(Size popupSize, Size targetSize, Point offset)
        {
            var tempPoint = new System.Windows.Controls.Primitives.CustomPopupPlacement[1];
            // The horizontal offset is -(popupWidth + 12 - targetWidth), and it is halved unless
            // the culture domain name contains "ar". For a 200-wide popup over a 40-wide button,
            // that gives -172 or -86.
            if (Utilities.LanguageResManager.GetCultureDomainName().Contains("ar"))
            {
                tempPoint[0] = new System.Windows.Controls.Primitives.CustomPopupPlacement(new Point(-(popupSize.Width + 12 - targetSize.Width), -popupSize.Height - 12), System.Windows.Controls.Primitives.PopupPrimaryAxis.None);
            }
            else
            {
                tempPoint[0] = new System.Windows.Controls.Primitives.CustomPopupPlacement(new Point(-(popupSize.Width + 12 - targetSize.Width) / 2, -popupSize.Height - 12), System.Windows.Controls.Primitives.PopupPrimaryAxis.None);
            }
            return tempPoint;
        }

        /// <summary>
        /// Fills the controls from currentShareItem in this order: link text, expiry bucket, public
        /// or private type, download bucket, then the summary row. It returns without changes when
        /// currentShareItem is null or there is no Application. The work goes through
        /// Dispatcher.Invoke, so it can be reached from a worker thread as well as the UI thread.
        /// </summary>
        private void InitModifyValue()
        {
            if (this.currentShareItem == null) return;
           
            this.DataContext = this.currentShareItem;//设置来确定是修改的分享

            if (Application.Current == null) return;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                //赋值URL
                string expireLimitText = "";
                string downloadCountText = "";
                string passwordStr = "";

                this.urlTxt.ButtonText = this.currentShareItem.ShareLink;

                // Remaining lifetime is measured from LastTime when present, otherwise from now.
                // TimeSpan.Days counts whole days only, so 2 days 20 hours gives 2 and selects
                // index 2.
                if (this.currentShareItem.ShareExpireTime != null)
                {
                    DateTime nowTime = DateTime.Now;
                    var shareTime = this.currentShareItem.ShareExpireTime.Value;
                    if (this.currentShareItem.LastTime != null)
                    {
                        nowTime = this.currentShareItem.LastTime.Value;
                    }

                    var timeDiference = shareTime.Subtract(nowTime);
                    int tempDay = timeDiference.Days;
                    // Buckets by whole days: 1 selects index 1, 2–3 selects 2, 4–7 selects 3 and
                    // 8–31 selects 4. Anything else, including a past expiry with negative days,
                    // falls to index 0.
                    if (tempDay > 0 && tempDay <= 1)
                    {
                        this.timeLimitBox.SelectedIndex = 1;
                    }
                    else if (tempDay > 1 && tempDay <= 3)
                    {
                        this.timeLimitBox.SelectedIndex = 2;
                    }
                    else if (tempDay > 3 && tempDay <= 7)
                    {
                        this.timeLimitBox.SelectedIndex = 3;
                    }
                    else if (tempDay > 7 && tempDay <= 31)
                    {
                        this.timeLimitBox.SelectedIndex = 4;
                    }
                    else
                    {
                        this.timeLimitBox.SelectedIndex = 0;
                    }
                }
                else
                {
                    this.timeLimitBox.SelectedIndex = 0;
                }
                // The summary row shows the selected option's text rather than the raw date, so
                // the row always matches the combo box.
                if (this.timeLimitBox.SelectedItem != null)
                {
                    expireLimitText = this.timeLimitBox.Text;
                }

                // An empty password selects the first type entry. A non-empty one selects the
                // second, and the password is also shown in the summary row.
                if (string.IsNullOrEmpty(this.currentShareItem.SharePassword))//公开
                {
                    this.typeComboBox.SelectedIndex = 0;
                }
                else
                {
                    this.typeComboBox.SelectedIndex = 1;//私密

                    passwordStr = this.currentShareItem.SharePassword;
                }

                //下载数
                var downloadCount = this.currentShareItem.ShareMaxDownload;
                // Buckets by upper bound: 25 maps to index 3 (21–30) and 75 to index 6 (51–100).
                // Zero, negative values and counts over 100 all select index 0.
                if (downloadCount <= 0)
                {
                    this.downLoadCountTxt.SelectedIndex = 0;
                }
                else if (downloadCount > 0 && downloadCount <= 10)
                {
                    this.downLoadCountTxt.SelectedIndex = 1;
                }
                else if (downloadCount > 10 && downloadCount <= 20)
                {
                    this.downLoadCountTxt.SelectedIndex = 2;
                }
                else if (downloadCount > 20 && downloadCount <= 30)
                {
                    this.downLoadCountTxt.SelectedIndex = 3;
                }
                else if (downloadCount > 30 && downloadCount <= 40)
                {
                    this.downLoadCountTxt.SelectedIndex = 4;
                }
                else if (downloadCount > 40 && downloadCount <= 50)
                {
                    this.downLoadCountTxt.SelectedIndex = 5;
                }
                else if (downloadCount > 50 && downloadCount <= 100)
                {
                    this.downLoadCountTxt.SelectedIndex = 6;
                }
                else
                {
                    this.downLoadCountTxt.SelectedIndex = 0;
                }

                // As with the expiry, the summary shows the selected option's text rather than the
                // stored number.
                if (this.downLoadCountTxt.SelectedItem != null)
                {
                    downloadCountText = this.downLoadCountTxt.Text;
                }

                this.CreateShareTextPanel(expireLimitText, downloadCountText, passwordStr);
            }));
        }


        /// <summary>
        /// Touches controls directly without a dispatcher, so it is called on the UI thread before
        /// the worker starts. A new LoadingControl is created on every call.
        /// </summary>
        private void OpenLoading()
        {
            this.LoadingControl.Visibility = Visibility.Visible;
            loadingControl = new LoadingWinControl.LoadingControl();
            this.LoadingContent.Content = loadingControl;
            loadingControl.SetMessageToView(Utilities.LanguageResManager.GetResourceValue("LoadingDataShareTips"));
        }

        /// <summary>
        /// Marshals to the UI thread because CreateDeaultShareLink calls it from its worker.
        /// Stopping the animation and clearing LoadingContent releases the control that OpenLoading
        /// created.
        /// </summary>
        private void CloseLoading()
        {
            if (Application.Current == null) return;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.LoadingControl.Visibility = Visibility.Collapsed;
                if (loadingControl != null)
                {
                    loadingControl.StopLoadingAnimation();
                    loadingControl = null;
                    this.LoadingContent.Content = null;
                }
            }));
        }

        /// <summary>
        /// Returns the Content text of a ComboBoxItem in timeLimitBox. When data_expire_at is
        /// empty, only the item at index 0 is checked; otherwise the first ComboBoxItem in the list
        /// is used. When none qualifies, it returns the ShareSetting_Modify_ValidTime_1 resource
        /// text.
        /// </summary>
        public string GetExpireText(string data_expire_at)
        {
            if (string.IsNullOrEmpty(data_expire_at))
            {
                if (timeLimitBox.Items[0] is ComboBoxItem)
                {
                    return (timeLimitBox.Items[0] as ComboBoxItem).Content.ToString();
                }
            }
            else
            {
                foreach (var item in timeLimitBox.Items)
                {
                    if (item is ComboBoxItem)
                    {
                        var tempItem = item as ComboBoxItem;
                        return tempItem.Content.ToString();
                    }
                }
            }
            return Utilities.LanguageResManager.GetResourceValue("ShareSetting_Modify_ValidTime_1");
        }

        /// <summary>
        /// Rebuilds the summary row from scratch. Each of the three parts is added only when its
        /// text is non-empty, as a 12-point label plus a value, and the parts are split by 11-high
        /// vertical line borders.
        /// </summary>
        private void CreateShareTextPanel(string expireTxt, string downloadCountText, string password)
        {
            this.sharePanel.Children.Clear();

            //有效时间
            if (!string.IsNullOrEmpty(expireTxt))
            {
                TextBlock validityTime = new TextBlock();
                validityTime.Text = Utilities.LanguageResManager.GetResourceValue("ShareSettingControl_shareExpireTip");
                validityTime.Foreground = Utilities.LanguageResManager.GetBrushValue("Normal_PressedFontColor");
                validityTime.FontSize = 12;
                this.sharePanel.Children.Add(validityTime);

                TextBlock textExpire = new TextBlock();
                textExpire.Text = expireTxt;
                textExpire.Foreground = Utilities.LanguageResManager.GetBrushValue("Normal_PressedFontColor");
                textExpire.Margin = new Thickness(2, 0, 0, 0);
                textExpire.FontSize = 12;
                this.sharePanel.Children.Add(textExpire);

                Border expire_border = new Border();
                expire_border.BorderThickness = new Thickness(0, 0, 1, 0);
                expire_border.Height = 11;
                expire_border.BorderBrush = Utilities.LanguageResManager.GetBrushValue("LineColor");
                expire_border.Margin = new Thickness(10, 0, 10, 0);
                this.sharePanel.Children.Add(expire_border);
            }

            if (!string.IsNullOrEmpty(downloadCountText))
            {
                TextBlock textDown = new TextBlock();
                textDown.Text = Utilities.LanguageResManager.GetResourceValue("ShareSettingControl_shareDownloadTip");
                textDown.Foreground = Utilities.LanguageResManager.GetBrushValue("Normal_PressedFontColor");
                textDown.FontSize = 12;
                this.sharePanel.Children.Add(textDown);

                TextBlock textDownNum = new TextBlock();
                textDownNum.Text = downloadCountText;
                textDownNum.Foreground = Utilities.LanguageResManager.GetBrushValue("Normal_PressedFontColor");
                textDownNum.Margin = new Thickness(2, 0, 0, 0);
                textDownNum.FontSize = 12;
                this.sharePanel.Children.Add(textDownNum);

                // The separator after the download count is added only when a password part will
                // follow it.
                if (!string.IsNullOrEmpty(password))
                {
                    Border down_num_border = new Border();
                    down_num_border.BorderThickness = new Thickness(0, 0, 1, 0);
                    down_num_border.Height = 11;
                    down_num_border.BorderBrush = Utilities.LanguageResManager.GetBrushValue("LineColor");
                    down_num_border.Margin = new Thickness(10, 0, 10, 0);
                    this.sharePanel.Children.Add(down_num_border);
                }
            }

            if (!string.IsNullOrEmpty(password))
            {
                TextBlock textPass = new TextBlock();
                textPass.Text = Utilities.LanguageResManager.GetResourceValue("ShareSettingControl_sharePasswordTip");
                textPass.Foreground = Utilities.LanguageResManager.GetBrushValue("Normal_PressedFontColor");
                textPass.FontSize = 12;
                this.sharePanel.Children.Add(textPass);

                // Read-only TextBox rather than a TextBlock, so the password can be selected but
                // not edited; the field keeps a reference for Grid_MouseUp.
                textBoxVal = new TextBox();
                textBoxVal.FontSize = 12;
                textBoxVal.Text = password;
                textBoxVal.VerticalAlignment = VerticalAlignment.Center;
                textBoxVal.Margin = new Thickness(0, -1, 0, 0);
                textBoxVal.Style = this.TryFindResource("PasswordCopyStyle") as Style;           
                textBoxVal.Foreground = Utilities.LanguageResManager.GetBrushValue("Normal_PressedFontColor");
                textBoxVal.Margin = new Thickness(2, 0, 0, 0);
                textBoxVal.IsReadOnly = true;
                this.sharePanel.Children.Add(textBoxVal);
            }
        }

        /// <summary>
        /// Builds the ShareCreate request from a detail item. A Box item with a DocumentId is
        /// addressed by that id; every other item is addressed by its FileId, and the folder flag
        /// is copied as well.
        /// </summary>
        private ShareEntity CreateBaseShareItem(Model.CloudDetail.CloudDetailEntityModel detailItem)
        {
            ShareEntity shareItem = new ShareEntity();
            shareItem.Drive_id = detailItem.CloudIdentifyId;
            if (detailItem.CloudType == ToolHelper.Common.CloudEnum.Box && !string.IsNullOrEmpty(detailItem.DocumentId))
            {
                shareItem.Path_id = detailItem.DocumentId;
            }
            else
            {
                shareItem.Path_id = detailItem.FileId;
            }
            if (detailItem.CloudType == ToolHelper.Common.CloudEnum.Kodbox)
            {//kodbox生成分享，传父级ID
                shareItem.Album_id = detailItem.ParentID;
            }
            shareItem.Is_folder = detailItem.IsFolder;
            return shareItem;
        }
        /// <summary>
        /// Creates the default share on a background thread. The loading view is shown first,
        /// ShareCreate runs off the UI thread, and the loading view is closed before the result is
        /// checked. On success the share list view model is refreshed, isShareSuccess is set, and
        /// currentShareItem is built from the result and displayed; on failure the retry content
        /// and NoDataBorder are shown. Both outcomes are reported to analytics.
        /// </summary>
        private void CreateDeaultShareLink()
        {
            if (sourceCloudDetail == null) return;
            OpenLoading();
            Thread iThread = new Thread(new ThreadStart(() =>
                 {
                     ShareEntity shareItem = this.CreateBaseShareItem(sourceCloudDetail);

                     var shareModel = CloudManagerment.CloudManager.ShareCreate(shareItem);
                     //关闭弹框loading
                     CloseLoading();
                     // With no Application the thread ends here, skipping the analytics report and
                     // the buttonClickCount reset below.
                     if (Application.Current == null) return;
                     if (shareModel != null)
                     {
                         Utilities.ProgramCaches.getInstence().ShareDetailVM?.Refresh();
                         this.isShareSuccess = true; 
                         // Building the model and filling the controls both run inside one Invoke
                         // because they touch UI elements.
                         Application.Current.Dispatcher.Invoke(new Action(() =>
                         {
                             this.currentShareItem = this.CreateShareCloudDetailModel(shareModel, sourceCloudDetail);
                             this.InitModifyValue();
                         }));
                         //成功上报
                         GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.DriveOpe, GoogleTracing.EventAction.ShareSave, GoogleTracing.LableParameters.SuccessLable,
                             Utilities.DimensionsHelper.GetDimensionsDict(sourceCloudDetail.CloudType.ToString()));
                     }
                     else
                     {
                         // The failure label reported below embeds CloudManager.LastErrorCode and
                         // LastErrors.
                         Application.Current.Dispatcher.Invoke(new Action(() =>
                         {
                             this.CreateFaildContent();
                             this.NoDataBorder.Visibility = Visibility.Visible;
                         }));
                         //失败上报
                         GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.DriveOpe, GoogleTracing.EventAction.ShareSave, 
                             string.Format(GoogleTracing.LableParameters.FailedLable, CloudManagerment.CloudManager.LastErrorCode, CloudManagerment.CloudManager.LastErrors),
                             Utilities.DimensionsHelper.GetDimensionsDict(sourceCloudDetail.CloudType.ToString()));
                     }
                     // Cleared after either outcome so the next click on a guarded handler is
                     // accepted.
                     this.buttonClickCount = 0;
                 }
                 ))
            {
                // Background thread, so it does not keep the process alive if the application
                // exits while ShareCreate is still running.
                Name = "DefaultShareThread",
                IsBackground = true,
            };
            iThread.Start();
        }

        /// <summary>
        /// Combines the share fields returned by the service (path id, name, share id, password,
        /// link, max download) with the file fields of the source item. The share id goes into
        /// DocumentId, which ShareModify and ShareEmail later take. CreateTime and LastTime are set
        /// to now, and no ShareExpireTime is set, so InitModifyValue selects expiry index 0 for a
        /// new share.
        /// </summary>
        private Model.CloudDetail.CloudDetailEntityModel CreateShareCloudDetailModel(FileInformation item, Model.CloudDetail.CloudDetailEntityModel cloudDetail)
        {
            Model.CloudDetail.CloudDetailEntityModel detailItem = new Model.CloudDetail.CloudDetailEntityModel()
            {
                FileId = item.data_path_id,
                FileName = item.FileName,
                DocumentId = item.share_id,
                SharePassword = item.data_password,
                ShareLink = item.data_link,
                ShareMaxDownload = Convert.ToInt32(item.data_max_download),
                ParentID = cloudDetail.ParentID,
                FileSize = cloudDetail.FileSize,
                IsFolder = cloudDetail.IsFolder,
                SysFilePath = cloudDetail.SysFilePath,
                ChildCount = cloudDetail.ChildCount,
                CloudIdentifyId = cloudDetail.CloudIdentifyId,
                VisitCount = 0,
                CreateTime = DateTime.Now,
                LastTime = DateTime.Now,
                FileType = cloudDetail.FileType
            };
            detailItem.GetFileIConCommon();
            detailItem.CloudType = cloudDetail.CloudType;
            detailItem.CloudDisplayName = cloudDetail.CloudDisplayName;
            return detailItem;
        }
        /// <summary>
        /// Updates the existing item in place from a ShareModify result, so the same object stays
        /// currentShareItem and DataContext. It returns without changes when either argument is
        /// null.
        /// </summary>
        private void ModifyShareCloudDetailModel(FileInformation item, Model.CloudDetail.CloudDetailEntityModel cloudDetail)
        {
            if (item == null || cloudDetail == null) return;
            cloudDetail.FileName = item.FileName;
            cloudDetail.DocumentId = item.share_id;
            cloudDetail.SharePassword = item.data_password;
            cloudDetail.ShareLink = item.data_link;
            cloudDetail.ShareMaxDownload = Convert.ToInt32(item.data_max_download);
            // An expiry string is parsed into ShareExpireTime and also stored formatted with
            // timeFormat, with the key cleared. If TryParse fails, tempTime stays
            // DateTime.MinValue and that value is stored. Without an expiry, the limit takes the
            // localized ShareSetting_Modify_ValidTime_1 text and that key.
            if (!string.IsNullOrEmpty(item.data_expire_at))//过期时间
            {
                DateTime tempTime;
                DateTime.TryParse(item.data_expire_at, out tempTime);
                cloudDetail.ShareExpireTime = tempTime;
                cloudDetail.ShareExpireLimitKey = "";
                cloudDetail.ShareExpireLimit = tempTime.ToString(Converts.ConvertParameters.timeFormat);
            }else
            {
                cloudDetail.ShareExpireLimitKey = "ShareSetting_Modify_ValidTime_1";
                cloudDetail.ShareExpireLimit = Utilities.LanguageResManager.GetResourceValue("ShareSetting_Modify_ValidTime_1");
            }
        }

        /// <summary>
        /// Fills TipsCotent with the failure message and a retry button. The button is kept in the
        /// public refreshBtn field and wired to RefreshBtn_Click.
        /// </summary>
        private void CreateFaildContent()
        {
            WrapPanel temp = new WrapPanel();

            TextBlock txt = new TextBlock();
            txt.Text = Utilities.LanguageResManager.GetResourceValue("NOData_Failed");
            temp.Children.Add(txt);

            refreshBtn = Utilities.UITools.CreateFontBtn("AddMyCloudStyle");
            refreshBtn.ButtonText = Utilities.LanguageResManager.GetResourceValue("NOData_ShareCreate_Retry");
            refreshBtn.Margin = new Thickness(4, 0, 0, 0);
            refreshBtn.Click += RefreshBtn_Click;
            temp.Children.Add(refreshBtn);

            this.TipsCotent.Content = temp;
        }

        /// <summary>
        /// Hides the failure overlay and repeats the whole create flow, including the loading view.
        /// </summary>
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            NoDataBorder.Visibility = Visibility.Collapsed;
            CreateDeaultShareLink();
        }

        /// <summary>
        /// Only the first click proceeds; the counter is cleared when the animation started by
        /// CommonBackMethod completes.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (++buttonClickCount > 1) return;

            this.CommonBackMethod();
        }

        /// <summary>
        /// Slides createPanel back to zero margin over 250 ms on the UI thread. It dispatches
        /// itself, so it can be called from CreateButton_Click's worker. Only when the animation
        /// completes are isShareSuccess and buttonClickCount reset, so clicks during the slide are
        /// ignored.
        /// </summary>
        private void CommonBackMethod()
        {
            if (Application.Current == null) return;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ThicknessAnimation b = new ThicknessAnimation(new Thickness(0), TimeSpan.FromMilliseconds(250));
                b.Completed += ((_s, _e) =>
                {
                    this.isShareSuccess = false;
                    this.buttonClickCount = 0;
                });
                this.createPanel.BeginAnimation(Grid.MarginProperty, b);
            }));
        }

        /// <summary>
        /// Non-VIP accounts get the upgrade popup anchored to btnSetting, opened only if it is not
        /// already open and without touching buttonClickCount. VIP accounts slide createPanel 560
        /// units left over 250 ms to reveal the settings, and the counter is cleared when the slide
        /// finishes.
        /// </summary>
        private void ShareSettingBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.currentShareItem == null) return;

            if (!CloudManagerment.CloudManager.UserRealInfo.isvipaccount)
            {
                if (!this.PopupVipSetting.IsOpen)
                {
                    PopupVipSetting.PlacementTarget = this.btnSetting;
                    this.PopupVipSetting.IsOpen = true;
                }
            }
            else
            {
                if (++buttonClickCount > 1) return;

                ThicknessAnimation b = new ThicknessAnimation(new Thickness(-560, 0, 0, 0), TimeSpan.FromMilliseconds(250));
                b.Completed += ((_s, _e) =>
                {
                    this.buttonClickCount = 0;
                });
                this.createPanel.BeginAnimation(Grid.MarginProperty, b);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            //返回页面
            if (this.shareWindowObject != null)
                this.shareWindowObject.Close();
        }

        //创建,修改
        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
             // Saves the settings. The choices are read from the combo boxes on the UI thread,
             // ShareModify runs on a worker thread, and the result updates currentShareItem and
             // the tip. CommonBackMethod then slides the panel back after either outcome, and its
             // animation clears buttonClickCount.
             if (++buttonClickCount > 1) return;
            if (this.currentShareItem == null) return;

            this.txtErrorData.Visibility = Visibility.Hidden;
            // A Save tip is shown before the request starts; the same model later receives the
            // result text and is hidden again.
            Model.CloudDetail.FlyOutTipsModel flyModel = Utilities.MainTipsManager.CreateShareSettingTipsModel(ViewModel.CloudViewModel.CloudUtilityViewModel.FlyOutEnum.Save);
            flyModel.ShareSettingTipsBorderVisual(true, this);

            // Same tag rule as typeComboBox_SelectionChanged: "1" means public, and any other tag
            // means private.
            if (typeComboBox.SelectedItem != null)
            {
                var isPublicTag = (typeComboBox.SelectedItem as ComboBoxItem).Tag.ToString();
                if (isPublicTag == "1")
                {
                    isPublic = true;
                }
                else
                {
                    isPublic = false;
                }
            }

            // Both values are the selected items' Tag strings, passed to ShareModify unchanged;
            // they stay empty when nothing is selected.
            string downLoadCountStr = "";
            string expireAtStr = "";

            if (this.timeLimitBox.SelectedItem != null)
            {
                var tempItem = this.timeLimitBox.SelectedItem as ComboBoxItem;
                expireAtStr = tempItem.Tag.ToString();
            }

            if (this.downLoadCountTxt.SelectedItem != null)
            {
                var tempItem = this.downLoadCountTxt.SelectedItem as ComboBoxItem;
                downLoadCountStr = tempItem.Tag.ToString();
            }

            Thread iThread = new Thread(new ThreadStart(() =>
             {
                 FileInformation fileInformation = null;
                 // Public and private calls differ only in the two trailing flags: false, true for
                 // public and true, false for private.
                 if (isPublic == true)
                 {
                     fileInformation = CloudManagerment.CloudManager.ShareModify(this.currentShareItem.DocumentId, downLoadCountStr, expireAtStr, false, true);
                 }
                 else
                 {
                     fileInformation = CloudManagerment.CloudManager.ShareModify(this.currentShareItem.DocumentId, downLoadCountStr, expireAtStr, true, false);
                 }
                 if (Application.Current == null) return;
                 Application.Current.Dispatcher.Invoke(new Action(() =>
                 {
                     if (fileInformation != null)//修改成功
                     {
                         // The returned data is merged into the current item, then the controls
                         // and summary row are refilled from it.
                         this.ModifyShareCloudDetailModel(fileInformation, this.currentShareItem);
                         this.InitModifyValue();

                         flyModel.AlertText = Utilities.LanguageResManager.GetResourceValue("ShareSettingException_Modify_Success");//修改成功
                         flyModel.UpdateTopTipsModel(true);
                     }
                     else
                     {
                         flyModel.AlertText = Utilities.LanguageResManager.GetResourceValue("ShareSettingException_Modify_Error");//修改失败
                         flyModel.UpdateTopTipsModel(false);
                     }

                     flyModel.ShareSettingTipsBorderVisual(false, this);
                 }));
                 // Called on the worker thread; CommonBackMethod does its own dispatching to the
                 // UI.
                 this.CommonBackMethod();
             }))
            {
                Name = "ThreadCreateShareURL",
                IsBackground = true
            };
            iThread.Start();
        }

        /// <summary>
        /// Parses the clicked item's Tag into expireLimit. If the sender is not a ComboBoxItem,
        /// null reaches TryParse, which returns false, so the value becomes -1.
        /// </summary>
        private void timeLimitChose(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse((sender as ComboBoxItem)?.Tag.ToString(), out expireLimit))
            {
                expireLimit = -1;
            }
        }

        /// <summary>
        /// Same parsing as timeLimitChose, applied to downloadCount.
        /// </summary>
        private void downloadCountChose(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse((sender as ComboBoxItem)?.Tag.ToString(), out downloadCount))
            {
                downloadCount = -1;
            }
        }

        private void downLoadCountTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetTextLength(sender as TextBox, (textBox) => textBox.Text.Length);
        }

        /// <summary>
        /// Validates the sender's text with IntRule. It shows the download-count error text when
        /// validation fails and hides it otherwise, so the decision depends only on IntRule. It
        /// returns early when the sender is null or the error TextBlock does not exist yet.
        /// </summary>
        void SetTextLength<TDependencyObject>(TDependencyObject sender,Func<TDependencyObject,int> funcTextLength) where TDependencyObject:DependencyObject
        {
            if (sender == null) return;
            if (this.downLoadtxtErrorData == null) return;

            var currentTextBox = sender as TextBox;
            funcTextLength(sender);
            IntRule intRule = new IntRule();
            var result = intRule.Validate(currentTextBox.Text, null);
            if (!result.IsValid)
            {
                this.downLoadtxtErrorData.Text = Utilities.LanguageResManager.GetResourceValue("ShareSettingControl_DownLoadCountErrorTips");
                this.downLoadtxtErrorData.Visibility = Visibility.Visible;
            }
            else
            {
                this.downLoadtxtErrorData.Visibility = Visibility.Hidden;
            }
        }

        private void downLoadCountTxt_GotFocus(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Sends the share to the email chips. Each chip Border's trimmed Tag is joined with
        /// commas, and ShareEmail runs on a worker thread. With no current share or no children in
        /// BoxPanel, it resets buttonClickCount and returns. Typed text that never became a chip
        /// only produces the format error.
        /// </summary>
        private void invateBtn_Click(object sender, RoutedEventArgs e)
        {
            if (++buttonClickCount > 1) return;
            if (this.currentShareItem == null)
            {
                this.buttonClickCount = 0;
                return;
            }
            if (this.BoxPanel.Children == null || this.BoxPanel.Children.Count == 0)
            {
                this.buttonClickCount = 0;
                return;
            }

            string emailTxt = "";
            StringBuilder sbuilder = new StringBuilder();
            foreach (var item in this.BoxPanel.Children)
            {
                // Only Border children are chips; any other child of BoxPanel is skipped.
                if (item is Border)
                {
                    var border = item as Border;
                    var tag = border.Tag;
                    if (tag != null && (!string.IsNullOrEmpty(tag.ToString())))
                    {
                        sbuilder.Append(tag.ToString().Trim());
                        sbuilder.Append(",");
                    }
                }
            }
            emailTxt = sbuilder.ToString();
            sbuilder.Clear();
            sbuilder = null;
            if (string.IsNullOrEmpty(emailTxt))
            {
                if (!string.IsNullOrEmpty(this.txtInput.Text))
                {
                    this.emailErrorData.Visibility = Visibility.Visible;
                    this.emailErrorData.Text = Utilities.LanguageResManager.GetResourceValue("Error_EmailFormatNotAllowed");
                }
                this.buttonClickCount = 0;
                return;
            }
            if (emailTxt.EndsWith(","))
            {
                emailTxt = emailTxt.Substring(0, emailTxt.Length - 1);
            }

            Model.CloudDetail.FlyOutTipsModel flyModel = Utilities.MainTipsManager.CreateShareSettingTipsModel(ViewModel.CloudViewModel.CloudUtilityViewModel.FlyOutEnum.Invate);
            flyModel.ShareSettingTipsBorderVisual(true, this);

            Thread iThread = new Thread(new ThreadStart(() =>
             {
                 string message = "";
                 bool isInvateSuccess = CloudManager.ShareEmail(this.currentShareItem.DocumentId, emailTxt, out message);

                 // The counter is cleared even when there is no Application to show the result on.
                 if (Application.Current == null)
                 {
                     this.buttonClickCount = 0;
                     return;
                 }
                 Application.Current.Dispatcher.Invoke(new Action(() =>
                 {
                     if (isInvateSuccess)
                     {
                         flyModel.AlertText = Utilities.LanguageResManager.GetResourceValue("ShareSettingException_Invate_Success");
                         flyModel.UpdateTopTipsModel(true);
                     }
                     else
                     {
                         // A message returned by ShareEmail is shown as it is; only an empty
                         // message falls back to the generic invite error text.
                         string temp = "";
                         if (!string.IsNullOrEmpty(message))
                         {
                             temp = message;
                         }
                         else
                         {
                             temp = Utilities.LanguageResManager.GetResourceValue("ShareSettingException_Invate_Error");
                         }
                         flyModel.UpdateTopTipsError(temp);
                     }
                     flyModel.ShareSettingTipsBorderVisual(false, this);
                 }));
                 this.buttonClickCount = 0;
             }));
            iThread.Start();
        }

        /// <summary>
        /// Copies the link text to the clipboard. If SetText throws, a CopyFailed tip is shown and
        /// the exception is logged. The Copy tip is then created and shown in its success state.
        /// </summary>
        private void FontButtonControl_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.Clipboard.SetText(urlTxt.ButtonText);
            }
            catch (Exception ex)
            {
                Utilities.MainTipsManager.CreateShareSettingTipsModel(ViewModel.CloudViewModel.CloudUtilityViewModel.FlyOutEnum.CopyFailed).ShareSettingTipsBorderVisual(true, this,true);
                ToolHelper.SysLog.LogMessager.WriteInfo($"Messae:{ex.Message},Stack:{ex.StackTrace}");
            }

            var tempive=Utilities.MainTipsManager.CreateShareSettingTipsModel(ViewModel.CloudViewModel.CloudUtilityViewModel.FlyOutEnum.Copy);
            tempive.ShareSettingTipsBorderVisual(true, this,true);
            tempive.UpdateTopTipsModel(true);
        }

        /// <summary>
        /// Adds a new FlyOutControl tagged with the tip's guid to flyGrid, starting 20 units above
        /// its place. It slides down to zero margin over 200 ms and holds the end value.
        /// CloseTopTipsBorder finds the control by that guid, and the Dispatcher call lets this run
        /// from any thread.
        /// </summary>
        public void OpenTopTipsBorder(bool isOpen, Model.CloudDetail.FlyOutTipsModel flyModel)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                View.CustomControl.FlyOutControl flyControl = new CustomControl.FlyOutControl();
                ThicknessAnimation tempMargin = null;
                flyControl.Tag = flyModel.TopTipsGuid;
                flyControl.Margin = new Thickness(0, -20, 0, 0);
                this.flyGrid.Children.Add(flyControl);
                tempMargin = new ThicknessAnimation(new Thickness(0, 0, 0, 0), TimeSpan.FromMilliseconds(200), FillBehavior.HoldEnd);
                if (flyModel != null) flyControl.DataContext = flyModel;
                flyControl.BeginAnimation(Grid.MarginProperty, tempMargin);

            }));
        }

        /// <summary>
        /// Finds the first FlyOutControl in flyGrid whose Tag text equals guidStr, slides it back
        /// up 20 units over 200 ms, and removes it from flyGrid when that animation completes. If
        /// nothing matches, nothing happens.
        /// </summary>
        public void CloseTopTipsBorder(string guidStr)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                View.CustomControl.FlyOutControl flyControl = null;
                ThicknessAnimation tempMargin = null;

                for (int i = 0; i < flyGrid.Children.Count; i++)
                {
                    var tempControl = this.flyGrid.Children[i] as View.CustomControl.FlyOutControl;
                    if (tempControl != null && tempControl.Tag.ToString() == guidStr)
                    {
                        flyControl = tempControl;
                        break;
                    }
                }

                if (flyControl != null)
                {
                   
                    tempMargin = new ThicknessAnimation(new Thickness(0, -20, 0, 0), TimeSpan.FromMilliseconds(200), FillBehavior.HoldEnd);
                    tempMargin.Completed += (s1, e1) =>
                    {
                        this.flyGrid.Children.Remove(flyControl);
                    };
                    flyControl.BeginAnimation(Grid.MarginProperty, tempMargin);
                }

            }));
        }

        /// <summary>
        /// Opens the share link only when there is one.
        /// </summary>
        private void urlTxt_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(urlTxt.ButtonText))
            {
                Utilities.ToolsHelperView.OpenWebPage(urlTxt.ButtonText);
            }
        }

        private void emailTextBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        /// <summary>
        /// Clicking elsewhere in the grid moves keyboard focus from the password box to the next
        /// element in tab order.
        /// </summary>
        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (textBoxVal != null && textBoxVal.IsFocused)
            {
                textBoxVal.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void SharePanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            if (this.shareWindowObject != null)
            {
                this.shareWindowObject.Close();
            }
        }

        /// <summary>
        /// Shares to the service named by the clicked button's Tag. It uses the current share's
        /// link, or the source item's link when that is empty.
        /// </summary>
        private void AnimationImageBtnControl_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                var tempAnBtn = sender as Button;
                var shareLink = currentShareItem.ShareLink;
                if (string.IsNullOrEmpty(shareLink))
                {
                    shareLink = sourceCloudDetail.ShareLink;
                }
                CloudManager.ShareThirdparty(tempAnBtn.Tag.ToString(), shareLink);
            }

        }

        /// <summary>
        /// Updates the hint under the type selector with the same tag rule as CreateButton_Click:
        /// "1" shows the public tip, and anything else shows the private tip.
        /// </summary>
        private void typeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.typeComboBox.SelectedItem != null)
            {
                var isPublicTag = (this.typeComboBox.SelectedItem as ComboBoxItem).Tag.ToString();
                if (isPublicTag == "1")
                {
                    this.shareTypeTips.Text = Utilities.LanguageResManager.GetResourceValue("ShareSetting_PublicTips");
                }else
                {
                    this.shareTypeTips.Text = Utilities.LanguageResManager.GetResourceValue("ShareSetting_PrivateTips");
                }
            }
        }

        /// <summary>
        /// The key handler is attached when the input loads, so chip entry works only after Loaded.
        /// </summary>
        private void txtInput_Loaded(object sender, RoutedEventArgs e)
        {
            var actualWidth = this.BoxPanel.ActualWidth;
            this.txtInput.PreviewKeyDown += TxtInput_PreviewKeyDown;
        }

        /// <summary>
        /// On Return, Space, Separator, Oem1 or OemComma, the typed text becomes a chip when it
        /// matches the email pattern and BoxPanel has fewer than inviteCount children. The key is
        /// marked handled only when a chip is made. Backspace in an empty box pulls the last chip
        /// back into the input for editing.
        /// </summary>
        private void TxtInput_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space || e.Key == Key.Separator || e.Key == Key.Oem1 || e.Key == Key.OemComma)
            {
                if (this.BoxPanel.Children!=null && BoxPanel.Children.Count < inviteCount && MatchInputTextIsEmail(txtInput.Text))
                {
                    CreateInputEmailToView();
                    // Example: with inviteCount 11, the chip that brings the child count to 11
                    // disables the input until a chip is removed.
                    if (BoxPanel.Children.Count >= inviteCount)
                    {
                        txtInput.IsEnabled = false;
                    }
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Back)
            {
                if (string.IsNullOrEmpty(txtInput.Text))
                {
                    BackInputEmail();
                    if (BoxPanel.Children != null && BoxPanel.Children.Count < inviteCount)
                    {
                        txtInput.IsEnabled = true;
                    }
                    e.Handled = true;
                }
            }
        }

        private bool MatchInputTextIsEmail(string inputText)
        {
            if (string.IsNullOrEmpty(inputText)) return false;


            bool isResult = false;
            try
            {
                Regex regex = new Regex(@"^\s*([A-Za-z0-9_-]+(\.\w+)*@(\w+\.)+\w{2,5})\s*$");

                isResult = regex.IsMatch(inputText);

            }catch(Exception ex)
            {
                isResult = false;
                ToolHelper.SysLog.LogMessager.WriteInfo($"Match is email exception:{ex.Message}");
            }
            return isResult;
        }

        /// <summary>
        /// Chips sit before the last child of BoxPanel, so the chip nearest the input is at Count -
        /// 2. It is removed and its address is put back into txtInput with the caret at the end.
        /// Nothing happens when there is no child before the last one or that child is not a
        /// Border.
        /// </summary>
        private void BackInputEmail()
        {
            int tempIndex = BoxPanel.Children.Count - 2;

            if (tempIndex >= 0 && BoxPanel.Children != null && BoxPanel.Children.Count > 0)
            {
                var temp = this.BoxPanel.Children[tempIndex];
                if (temp is Border)
                {
                    var tempBor = temp as Border;
                    BoxPanel.Children.RemoveAt(tempIndex);

                    var str = tempBor.Tag != null ? tempBor.Tag.ToString() : "";

                    txtInput.Text = str;
                    txtInput.SelectionStart = txtInput.Text.Length;
                }
            }
        }

        /// <summary>
        /// Builds a chip for the current input text: a 22-high Border tagged with the address. It
        /// holds a DockPanel with a 10 by 10 close button docked right and the address cut with an
        /// ellipsis. The chip is inserted just before the last child of BoxPanel and the input is
        /// cleared.
        /// </summary>
        private void CreateInputEmailToView()
        {
            Convert.ToInt32(txtInput.Tag);
            var emailStr = txtInput.Text;
            Border tempBor = new Border();
            tempBor.Tag = emailStr;
            tempBor.Margin = new Thickness(4, 2, 4, 2);
            tempBor.Height = 22;
            tempBor.Background = Utilities.LanguageResManager.GetBrushValue("ShareInviteEmailBackground");

            DockPanel dockPanel = new DockPanel();
            dockPanel.VerticalAlignment = VerticalAlignment.Center;

            Button closeBtn = new Button();
            object closeObj = this.TryFindResource("closeBtnStyle");
            if (closeObj != null)
            {
                closeBtn.Style = closeObj as Style;
            }
            closeBtn.VerticalAlignment = VerticalAlignment.Center;
            closeBtn.Margin = new Thickness(6, 0, 6, 0);
            closeBtn.Click += CloseBtn_Click;
            closeBtn.Width = 10;
            closeBtn.Height = 10;
            closeBtn.SetValue(DockPanel.DockProperty, Dock.Right);
            dockPanel.Children.Add(closeBtn);

            TextBlock textTitle = new TextBlock();
            textTitle.Text = emailStr;
            textTitle.TextTrimming = TextTrimming.CharacterEllipsis;
            textTitle.VerticalAlignment = VerticalAlignment.Center;
            textTitle.Margin = new Thickness(6, 0, 6, 0);
            textTitle.Foreground = Utilities.LanguageResManager.GetBrushValue("RoutineFontColor");
            dockPanel.Children.Add(textTitle);

            tempBor.Child = dockPanel;

            // Inserting at Count - 1 keeps the last child of BoxPanel at the end, which
            // BackInputEmail relies on.
            int tempIndex = this.BoxPanel.Children.Count - 1;
            this.BoxPanel.Children.Insert(tempIndex, tempBor);
            txtInput.Text = "";
        }

        /// <summary>
        /// Walks from the close button up through its DockPanel to the chip Border. It removes that
        /// chip when some Border in BoxPanel has the same Tag text. Afterwards the input is
        /// re-enabled whenever the child count is below inviteCount.
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn.Parent is DockPanel)
            {
                var dock = btn.Parent as DockPanel;
                if (dock.Parent is Border)
                {
                    var bor = dock.Parent as Border;
                    if (BoxPanel.Children != null && BoxPanel.Children.Count > 0)
                    {
                        int tempIndex = -1;
                        for (int i = 0; i < BoxPanel.Children.Count; i++)
                        {
                            var tempItem = BoxPanel.Children[i];
                            if (tempItem is Border && (tempItem as Border).Tag.ToString() == bor.Tag.ToString())
                            {
                                tempIndex = i;
                                break;
                            }
                        }
                        if (tempIndex >= 0)
                        {
                            BoxPanel.Children.Remove(bor);
                        }
                    }
                }
            }

            if (BoxPanel.Children != null && BoxPanel.Children.Count < inviteCount)
            {
                txtInput.IsEnabled = true;
            }
        }

        /// <summary>
        /// Clicking the chip area focuses the input and marks the event handled so it goes no
        /// further.
        /// </summary>
        private void BoxPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.txtInput.Focus();
            e.Handled = true;
        }

        /// <summary>
        /// Leaving the input commits a valid address as a chip with the same limit check as the
        /// delimiter keys, so an address typed without a delimiter still counts for the invite.
        /// </summary>
        private void txtInput_LostFocus(object sender, RoutedEventArgs e)
        {
            if (BoxPanel.Children != null && BoxPanel.Children.Count < inviteCount && MatchInputTextIsEmail(txtInput.Text))
            {
                CreateInputEmailToView();
                if (BoxPanel.Children.Count >= inviteCount)
                {
                    txtInput.IsEnabled = false;
                }
            }
        }

        private void UpgradeAccount_Click(object sender, RoutedEventArgs e)
        {
            Utilities.OpenWebHeper.GetInstance().OpenActivityBuy();
        }

        /// <summary>
        /// Focusing the input hides any email format error left by invateBtn_Click.
        /// </summary>
        private void txtInput_GotFocus(object sender, RoutedEventArgs e)
        {
            this.emailErrorData.Visibility = Visibility.Hidden;
        }
    }
}
