/*
 * Previews one cloud file inside a WPF control. Pictures load on a background thread into an
 * Image. Word, DOCX and XLS files are downloaded into a fresh temp folder and shown in a
 * WordPreviewControl, and any other type shows the failure panel. Loading starts in the Loaded
 * handler, which reads the item from the PreviewMainViewModel in DataContext. F11 and Escape on
 * the host window tick or untick the full-screen box of the visible border, and the box handlers
 * switch the top bar, the window state and, through user32, the taskbar and desktop work area.
 */
using System;
using AnyTrans_for_Cloud.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Drawing;

namespace AnyTrans_for_Cloud.View.ChildWindow.PreviewControl
{
    /// <summary>
    /// PreviewMainControl.xaml 的交互逻辑
    /// </summary>
    public partial class PreviewMainControl : UserControl
    {
        private PreviewWindow _previewWindow;
        /// <summary>
        /// Work area saved by SetFormFullScreen(true) and written back by SetFormFullScreen(false);
        /// it stays Rectangle.Empty until full screen is first entered.
        /// </summary>
        private Rectangle _workArea = Rectangle.Empty;
        
        #region 声明部分
        public PreviewMainControl(PreviewWindow previewWindow)
        {
            _previewWindow = previewWindow;
            InitializeComponent();
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;

            if (previewWindow != null)
            {
                // The handler is an anonymous lambda, so it is never unsubscribed and lives as
                // long as the window's event list.
                previewWindow.PreviewKeyDown += (sender, e) =>
                {
                    PreviewMainControl_ChildWindowKeyDownEvent(e);
                };
            }
        }

        private void PreviewMainControl_ChildWindowKeyDownEvent(KeyEventArgs e)
        {
            // The photo border is checked first and each branch returns, so if both borders were
            // visible only the photo box would change; setting IsChecked raises FullScreen_Checked
            // or FullScreen_UnChecked.
            if (e.Key == Key.F11)
            {
                if (PhotoBorder.Visibility == Visibility.Visible)
                {
                    Part_FullScreenCB1.IsChecked = true;
                    return;
                }

                if (PdfBorder.Visibility == Visibility.Visible)
                {
                    Part_FullScreenCB2.IsChecked = true;
                    return;
                }
            }
            else if (e.Key == Key.Escape)
            {
                if (PhotoBorder.Visibility == Visibility.Visible)
                {
                    Part_FullScreenCB1.IsChecked = false;
                    return;
                }

                if (PdfBorder.Visibility == Visibility.Visible)
                {
                    Part_FullScreenCB2.IsChecked = false;
                    return;
                }
            }
        }
        #endregion
        
        #region 方法和事件

        /// <summary>
        /// Only maximizes the window; unlike FullScreen_Checked it leaves the taskbar and work area
        /// alone.
        /// </summary>
        private void fullscrollBtn_Click(Object sender, RoutedEventArgs e)
        {
            if (_previewWindow != null)
            {
                _previewWindow.WindowState = System.Windows.WindowState.Maximized;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The failure image and text are set before loading starts, so failedPanel already has
            // content when finish(false) shows it.
            ImageSource Source1 = LanguageResManager.GetImageSourceValue("ATC_NoData_Failed");
            if (Source1!=null)
            {
                this.IMG.Source = Source1;
            }

            TextBlock block = new TextBlock();
            block.Text = LanguageResManager.GetResourceValue("NOData_Failed");
            TipsCotent.Content = block;
            // If DataContext is not a PreviewMainViewModel, null is passed, and LoadPreviewItem
            // ends in finish(false).
            LoadPreviewItem((DataContext as AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel.PreviewViewModel.PreviewMainViewModel)?.PreviewItem);
        }

        /// <summary>
        /// Shows the item: a picture through CloudImageHelp, Word/Excel downloaded to a temp folder into WordPreviewControl
        /// </summary>
        private void LoadPreviewItem(AnyTrans_for_Cloud.Model.CloudDetail.CloudDetailEntityModel item)
        {
            failedPanel.Visibility = Visibility.Collapsed;
            // A client exists only for iCloud items; whether it is null decides which fetch path
            // images and documents take.
            var iClient = item?.CloudType == ToolHelper.Common.CloudEnum.iCloud ? ProgramCaches.getInstence().GetAppleiCloudClient(item.CloudIdentifyId) : null;
            // finish always hides the progress ring; true hides the failure panel and
            // LoadingControl, false shows both. It queues onto the UI thread because worker
            // threads and CloudFinish call it.
            Action<bool> finish = ok => Dispatcher.BeginInvoke(new Action(() => { waitProgressRing.Visibility = Visibility.Collapsed; failedPanel.Visibility = ok ? Visibility.Collapsed : Visibility.Visible; LoadingControl.Visibility = ok ? Visibility.Collapsed : Visibility.Visible; }));
            if (item?.FileType == ToolHelper.Common.FileTypeEnum.Image)
            {
                // Fetch errors are swallowed; success is judged afterwards only by whether the
                // item ended up with an image.
                new System.Threading.Thread(() =>
                {
                    try
                    {
                        if (iClient != null) AnyTrans_for_Cloud.Utilities.Caches.CloudImageHelp.getInstence().GetAppleDriveDetailInfo(item, iClient, Clouder.ThumbnailSize.Large);
                        else AnyTrans_for_Cloud.Utilities.Caches.CloudImageHelp.getInstence().GetFileDetailInfo(item, Clouder.ThumbnailSize.Large);
                    }
                    catch (Exception) { }
                    // Invoke waits for the UI thread, so the Image is in place before finish is
                    // queued. It falls back to IconImage when no detail image was loaded.
                    Dispatcher.Invoke(new Action(() => previewControl.Content = new System.Windows.Controls.Image { Source = item.DetailIconImage ?? item.IconImage, Stretch = Stretch.Uniform }));
                    finish((item.DetailIconImage ?? item.IconImage) != null);
                }) { IsBackground = true }.Start();
                return;
            }
            // Everything that is not WORD, DOCX or XLS, and a null item, ends here as a failure.
            if (item == null || (item.FileType != ToolHelper.Common.FileTypeEnum.WORD && item.FileType != ToolHelper.Common.FileTypeEnum.DOCX && item.FileType != ToolHelper.Common.FileTypeEnum.XLS))
            {
                finish(false);
                return;
            }
            var word = new WordPreviewControl();
            // The Word control reports its own load result, so finish runs only after the file has
            // been opened or has failed.
            word.LoadWordFinishEvent += finish.Invoke;
            previewControl.Content = word;
            // A new GUID folder per preview keeps downloads of files with the same name apart.
            string folder = System.IO.Path.Combine(ToolHelper.Common.CommonTools.GetDownlaodTempDataPath(), Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            // show queues onto the UI thread, since both download paths call it from outside it.
            Action<string> show = path => Dispatcher.BeginInvoke(new Action(() => word.LoadWordFile(path, item.FileType)));
            if (iClient != null)
            {
                new System.Threading.Thread(() =>
                {
                    string path = System.IO.Path.Combine(folder, ToolHelper.FileNameTools.FileNameTool.GetValidFileName(item.FileName));
                    try
                    {
                        // An empty URL, a false download result or an exception all fall through
                        // to finish(false); only a finished download reaches show.
                        string url = iClient.DownloadiCloudDrive(item.Docwsid, item.Zone);
                        if (!string.IsNullOrEmpty(url) && new AnyTrans_for_Cloud.iCloud.Tools.iCloudDownloadFile().DownloadPreviewFileToPC("", url, item.FileSize, path, iClient)) { show(path); return; }
                    }
                    catch (Exception) { }
                    finish(false);
                }) { IsBackground = true }.Start();
                return;
            }
            // CloudFinish is a shared static event, so the GUID tags this download and done
            // ignores completions of other tasks.
            string taskId = Guid.NewGuid().ToString();
            Action<CloudObject.EventHandler.FinishEventhandler> done = null;
            // done is declared as null first so the lambda can unsubscribe itself by name.
            done = obj =>
            {
                if (obj?.TaskId != taskId) return;
                CloudManagerment.CloudManager.CloudFinish -= done;
                if (obj.FileItem?.LoadStatus == true) show(obj.FileItem.FilePath); else finish(false);
            };
            // Subscribing before Start keeps a completion that fires during Start from being
            // missed.
            CloudManagerment.CloudManager.CloudFinish += done;
            var info = new CloudObject.FileInformation { FileName = ToolHelper.FileNameTools.FileNameTool.GetValidFileName(item.FileName), FileSize = item.FileSize, FilePath = item.TransferSourcePath, ParentId = item.ParentID, FileId = item.FileId, MimeType = item.FileMimeType };
            // When Start returns false no completion will come, so the handler is removed here and
            // the failure shown at once.
            if (!CloudManagerment.CloudManager.Start(item.CloudIdentifyId, info, folder, Clouder.OperaType.download, taskId))
            {
                CloudManagerment.CloudManager.CloudFinish -= done;
                finish(false);
            }
        }

        /// <summary>
        /// Full screen drops the top margin and top bar, hides the taskbar and maximizes the
        /// window.
        /// </summary>
        private void FullScreen_Checked(object sender,RoutedEventArgs e)
        {
            if (_previewWindow != null)
            {
                (sender as System.Windows.Controls.CheckBox).ToolTip = LanguageResManager.GetResourceValue("Preview_Bottom_Defaultscreent");
                
                //电脑桌面占据整个屏幕
                previewControl.Margin = new Thickness(0, 0, 0, 0);
                Part_Top.Visibility = Visibility.Collapsed;
                Part_TopEffect.Visibility = Visibility.Collapsed;
                SetFormFullScreen(true);
                _previewWindow.WindowState = System.Windows.WindowState.Maximized;
            }
        }
        /// <summary>
        /// Reverses FullScreen_Checked; the 65 top margin leaves room for the top bar again.
        /// </summary>
        private void FullScreen_UnChecked(object sender,RoutedEventArgs e)
        {
            if (_previewWindow != null)
            {
                (sender as System.Windows.Controls.CheckBox).ToolTip = LanguageResManager.GetResourceValue("Preview_Bottom_Fullscreen");

                //电脑桌面不占据整个屏幕
                previewControl.Margin = new Thickness(0, 65, 0, 0);
                Part_Top.Visibility = Visibility.Visible;
                Part_TopEffect.Visibility = Visibility.Visible;
                SetFormFullScreen(false);
                _previewWindow.WindowState = System.Windows.WindowState.Normal;
            }
        }

        /// <summary>
        /// nCmdShow takes SW_SHOW or SW_HIDE below; the window is found through FindWindow.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int ShowWindow(int hwnd, int nCmdShow);
        public const int SW_SHOW = 5;
        public const int SW_HIDE = 0;
        [DllImport("user32.dll")]
        private static extern int SystemParametersInfo(int uAction, int uParam, ref Rectangle lpvParam, int fuWinIni);
        [DllImport("user32.dll")]
        private static extern int FindWindow(string lpClassName, string lpWindowName);
        public const int SPIF_UPDATEINIFILE = 0x01;
        /// <summary>
        /// uAction values for SystemParametersInfo; SPIF_UPDATEINIFILE asks for the change to be
        /// written to the user profile.
        /// </summary>
        public const int SPI_SETWORKAREA = 47;
        public const int SPI_GETWORKAREA = 48;
        /// <summary>
        /// 隐藏或显示任务栏,并调整工作区
        /// </summary>
        public bool SetFormFullScreen(bool fullscreen)
        {
            // Returns false and changes nothing when no Shell_TrayWnd window is found.
            // SystemParametersInfo results are ignored, so true only means the taskbar was found.
            int Handle = 0;

            //查找开始任务栏	
            Handle = FindWindow("Shell_TrayWnd", null);
            if (Handle == 0)
            {
                return false;
            }
            if (fullscreen == true)
            {
                //电脑桌面占据整个屏幕
                ShowWindow(Handle, SW_HIDE);//隐藏任务栏
                //保存工作区的尺寸
                SystemParametersInfo(SPI_GETWORKAREA, 0, ref _workArea, SPIF_UPDATEINIFILE);
                // Only the primary screen's bounds are used, whichever screen the window is on.
                Rectangle rect = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                //设置成全屏尺寸
                SystemParametersInfo(SPI_SETWORKAREA, 0, ref rect, SPIF_UPDATEINIFILE);
            }
            else
            {
                ShowWindow(Handle, SW_SHOW);//显示任务栏
                //恢复工作区的尺寸
                SystemParametersInfo(SPI_SETWORKAREA, 0, ref _workArea, SPIF_UPDATEINIFILE);
            }

            // Each call to true overwrites _workArea, so two full-screen calls in a row would save
            // the already enlarged area.
            return true;
        }

        #endregion
    }
}
