/*
 * Drives a top notification banner whose text, colours, icon, loading flag and status are bound
 * properties. TopTipsGuid identifies the banner so the main cloud view or a share settings control
 * can close it. Opening hands the model to one of those hosts. Closing happens at once through
 * CloseTipsCommand or later through a one-shot four-second timer. UpdateTopTipsModel and
 * UpdateTopTipsError switch the banner to a success or failure style, reading brush resources and
 * colour strings from the language resources.
 */
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View;
using AnyTrans_for_Cloud.ViewModel;
using ToolHelper.SysLog;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace AnyTrans_for_Cloud.Model.CloudDetail
{
    /// <summary>
    ///弹出提示 FlyTipModel
    /// </summary>
    public class FlyOutTipsModel:ViewModelBase
    {
        /// <summary>
        /// Key a host uses to find this banner when closing it; it stays empty until a caller
        /// assigns one.
        /// </summary>
        private string _topTipsGuid = "";

        public string TopTipsGuid
        {
            get
            {
                return _topTipsGuid;
            }
            set
            {
                _topTipsGuid = value;
            }
        }

        private string _alertText;
        /// <summary>
        /// 顶部提示文字
        /// </summary>
        public string AlertText
        {
            get
            {
                return _alertText;
            }
            set
            {
                _alertText = value;
                this.OnPropertyChanged("AlertText");
            }
        }

        private bool _isOperating = false;

        public bool IsOperating
        {
            get { return _isOperating; }
            set
            {
                _isOperating = value;
                OnPropertyChanged("IsOperating");
            }
        }
        /// <summary>
        /// Colour values are held as the strings the update methods read from the language
        /// resources.
        /// </summary>
        private string _borderBrush = "";

        public string BorderBrush
        {
            get { return _borderBrush; }
            set
            {
                _borderBrush = value;
                OnPropertyChanged("BorderBrush");
            }
        }
        private string _borderBackupGroud = "";

        public string BorderBackupGroud
        {
            get { return _borderBackupGroud; }
            set
            {
                _borderBackupGroud = value;
                OnPropertyChanged("BorderBackupGroud");
            }
        }
        private string _textForeground = "";

        public string TextForeground
        {
            get { return _textForeground; }
            set
            {
                _textForeground = value;
                OnPropertyChanged("TextForeground");
            }
        }
        private Brush _alertImg;

        public Brush AlertImg
        {
            get { return _alertImg; }
            set
            {
                _alertImg = value;
                OnPropertyChanged("AlertImg");
            }
        }

        private FlyOutStatusEnum _flyOutStatus;

        public FlyOutStatusEnum FlyOutStatus
        {
            get { return _flyOutStatus; }
            set
            {
                _flyOutStatus = value;
                OnPropertyChanged("FlyOutStatus");
            }
        }

        private Visibility visibilityLoading;

        public Visibility VisibilityLoading
        {
            get
            {
                return visibilityLoading;
            }
            set
            {
                visibilityLoading = value;
                OnPropertyChanged("VisibilityLoading");
            }
        }

        /// <summary>
        /// Raised by CloseTipsCommand before the main view closes the banner.
        /// </summary>
        public event CloseFlyOutTipsHandler CloseFlyOutTipsEvent;

        public delegate void CloseFlyOutTipsHandler();

        /// <summary>
        /// A new RelayCommand is built on every read. It notifies subscribers first, then closes
        /// this banner in the main view by TopTipsGuid.
        /// </summary>
        public ICommand CloseTipsCommand
        {
            get
            {
                return new RelayCommand((para) =>
                {
                    if (CloseFlyOutTipsEvent != null)
                    {
                        CloseFlyOutTipsEvent();
                    }
                    if (ProgramCaches.getInstence().MainCloudView != null)
                    {
                        ProgramCaches.getInstence().MainCloudView.CloseTopTipsBorder(this.TopTipsGuid);
                    }
                });
            }
        }

        /// <summary>
        /// Top弹出信息视图
        /// </summary>
        /// <param name="isOpen"></param>
        public void TopTipsBorderVisual(bool isOpen = false, bool isDefaultClose = false)
        {
            // With isOpen, the banner is shown in the main view, and isDefaultClose adds a timed
            // close. Without isOpen, only the timer starts, so the banner closes four seconds
            // later.
            if (isOpen)
            {
                if (isDefaultClose)
                {
                    CreateTimer();
                }
                if(ProgramCaches.getInstence().MainCloudView!= null)
                {
                    ProgramCaches.getInstence().MainCloudView.OpenTopTipsBorder(true, this);
                }
            }
            else
            {
                CreateTimer();
            }
        }

        /// <summary>
        /// Share control that the timer closes the banner on. Only the first one passed in is kept,
        /// and the timer clears it after use.
        /// </summary>
        private View.ChildWindow.ShareSettingControl currentShareControl;

        /// <summary>
        /// 分享蒙板上的弹出提示视图
        /// </summary>
        /// <param name="isOpen"></param>
        /// <param name="shareControl"></param>
        /// <param name="isDefaultClose"></param>
        public void ShareSettingTipsBorderVisual(bool isOpen, View.ChildWindow.ShareSettingControl shareControl, bool isDefaultClose = false)
        {
            // A later call with a different control doesn't replace the stored one while it is
            // still set.
            if (this.currentShareControl == null)
            {
                currentShareControl = shareControl;
            }
            if (isOpen)
            {
                if (isDefaultClose)
                {
                    CreateTimer();
                }
                if (shareControl != null)
                {
                    shareControl.OpenTopTipsBorder(true, this);
                }
            }
            else
            {
                CreateTimer();
            }
        }

        private void CreateTimer()
        {
            // Each call creates its own timer, so two calls schedule two closes for the same
            // TopTipsGuid.
            System.Timers.Timer CloseTicker = new System.Timers.Timer();
            CloseTicker.Elapsed += new System.Timers.ElapsedEventHandler(CloseTicker_Elapsed);
            // The interval is 4000 ms. The handler stops the timer on its first tick, so it fires
            // once.
            CloseTicker.Interval = 4000;
            CloseTicker.Start();
        }

        /// <summary>
        /// 定时器关闭时触发事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CloseTicker_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, and the sender is the timer that fired.
            System.Timers.Timer t = sender as System.Timers.Timer;
            if (t != null)
            {
                t.Stop();
                t = null;
            }

            // A stored share control takes precedence over the main view and is cleared after its
            // one close.
            if (currentShareControl != null)
            {
                currentShareControl.CloseTopTipsBorder(this.TopTipsGuid);
                currentShareControl = null;
                return;
            }
            // During application shutdown there is no dispatcher to marshal to, so nothing is
            // closed.
            if (Application.Current == null)
            {
                return;
            }
            // Invoke blocks the timer thread until the main view has closed the banner on the UI
            // thread.
            Application.Current.Dispatcher.Invoke(new Action(() => {
                if(ProgramCaches.getInstence().MainCloudView!= null)
                {
                    ProgramCaches.getInstence().MainCloudView.CloseTopTipsBorder(this.TopTipsGuid);
                }
            }));
        }

        /// <summary>
        /// 成功或者失败时的更新
        /// </summary>
        /// <param name="isCommplete"></param>
        public void UpdateTopTipsModel(bool isCommplete)
        {
            // The loading state ends whether the operation succeeded or failed.
            IsOperating = false;
            // Success keeps the current AlertText and only restyles the banner. Failure replaces
            // the text as well.
            if (isCommplete)
            {
                AlertImg = (Brush)Application.Current.FindResource("alert_complete_brush");
                TextForeground = LanguageResManager.GetResourceValue("TopTipsCommpleForeGround");
                BorderBackupGroud = LanguageResManager.GetResourceValue("TopTipsCommpleteBackground");
                BorderBrush = LanguageResManager.GetResourceValue("TopTipsCommpleBorderBrush");
            }
            else
            {
                UpdateTopTipsError();
            }
        }

        public void UpdateTopTipsError(string message = null)
        {
            IsOperating = false;
            // A null or empty message falls back to the generic failed-operation text.
            if (string.IsNullOrEmpty(message))
            {
                AlertText = string.Format(LanguageResManager.GetResourceValue("MainTopTips_operateFailedTips"));
            }
            else
            {
                AlertText = message;
            }
            // FindResource throws if the brush key is not in the application resources.
            AlertImg = (Brush)Application.Current.FindResource("alert_note_brush");
            TextForeground = LanguageResManager.GetResourceValue("TopTipsErrorForeGround");
            BorderBackupGroud = LanguageResManager.GetResourceValue("TopTipsErrorBackground");
            BorderBrush = LanguageResManager.GetResourceValue("TopTipsErrorBorderBrush");
        }
    }
}
