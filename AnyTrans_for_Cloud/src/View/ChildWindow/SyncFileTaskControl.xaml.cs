/*
 * Runs the WPF panel for creating or editing a sync task, turning clicks, combo-box choices, key
 * presses and popup use into updates on the SyncFileTaskViewModel found in DataContext. On load
 * the view model gets a back-reference to this control, so it can call AnimationSlide and
 * ShowFailedTip. The chosen channel radio button decides whether the timer row RBT appears. The
 * chosen frequency decides which of the date picker, time box, day list CBD or weekday list CBW is
 * shown, and day picks are written into SelectedTime. The flags isMouseEnter, isCanClose and
 * isFirst coordinate focus, popup closing and sizing, and key handling arrives through a
 * RadioNotification subscription that Loaded adds and Unloaded removes.
 */
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.Model.LocalCache;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewControl;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel;
using CloudManagerment;
using CloudObject;
using SyncCloudLib.CloudSync.Enums;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace AnyTrans_for_Cloud.View.ChildWindow
{
    /// <summary>
    /// SyncFileTaskControl.xaml 的交互逻辑
    /// </summary>
    public partial class SyncFileTaskControl : UserControl
    {
        /// <summary>
        /// Set once by the constructor. When true, Cancel also closes the hosting child window, and
        /// StackPanel_SizeChanged resizes from the very first size change instead of skipping it.
        /// </summary>
        bool isFromEdit;
        /// <summary>
        /// Optional; when present, Cancel reports the close through it with false, and otherwise
        /// falls back to ChildWindowManager.
        /// </summary>
        ChildWindowModel childWindowModel;

        public SyncFileTaskControl(bool isFromEdit, ChildWindowModel childWindow = null)
        {
            InitializeComponent();
            // Takes the font from the shared program cache so this control matches the rest of the
            // UI.
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
            this.isFromEdit = isFromEdit;
            this.childWindowModel = childWindow;
        }

        /// <summary>
        /// 显示编辑文本框
        /// </summary>
        private void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Acts only while the edit box is hidden, so further clicks during editing don't
            // re-select the text. Loaded also calls this with null arguments, which works because
            // neither argument is read.
            if (this.EditT.Visibility == Visibility.Hidden)
            {
                EditT.Visibility = Visibility.Visible;
                TaskName.Visibility = Visibility.Hidden;
                // Focus comes before SelectAll so the first keystroke replaces the whole current
                // name.
                EditT.Focus();
                EditT.SelectAll();
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is SyncFileTaskViewModel context)
            {
                if (sender is RadioButton radio)
                {
                    if (radio.DataContext is SyncModeModel model)
                    {
                        // A timer channel with empty traffic is refused: the method returns before
                        // any IsSelected flag changes, so the view model keeps its previous
                        // channel.
                        if ((model.SyncPass == ETSChannel.Timer)
                            && (model.IsTrafficEmpty))
                        {
                            return;
                        }
                        // Clears every channel flag and then sets the clicked one, keeping a
                        // single selected channel; ToList gives a List so ForEach can be used.
                        context.SyncPassList.ToList().ForEach(p => p.IsSelected = false);
                        model.IsSelected = true;

                        // 不是定时，是实时
                        if (model.SyncPass == ETSChannel.FileSave
                            || CloudManager.UserRealInfo.active != "true")
                        {
                            // The notice part is disabled for the FileSave channel or when the
                            // account's active field is not the string "true", and enabled
                            // otherwise.
                            PartNotice.IsEnabled = false;
                        }
                        else
                        {
                            PartNotice.IsEnabled = true;
                        }

                        // For a timer channel the frequency row is shown and frequency
                        // restrictions are re-applied for the current mode. Any other channel
                        // hides the row and forces IsNowChecked back to true.
                        if (model.SyncPass == ETSChannel.Timer)
                        {
                            RBT.Visibility = Visibility.Visible;
                            CheckFrequenceEnable();
                        }
                        else
                        {
                            RBT.Visibility = Visibility.Collapsed;
                            context.IsNowChecked = true;
                        }
                    }
                }
            }
        }

        private void ChooseTimeRB_Click(object sender, RoutedEventArgs e)
        {
            // Closes the date/time popup as soon as a choice is clicked.
            PopupTimeChoose.IsOpen = false;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Both time popups use custom placement, so their offsets come from the callbacks
            // below rather than from a fixed placement mode.
            PopupTimeChoose.Placement = PlacementMode.Custom;
            PopupTimeChoose.CustomPopupPlacementCallback += new CustomPopupPlacementCallback(DateTimeChoosePlacement_CallBack);
            PopupTimeHourChoose.Placement = PlacementMode.Custom;
            PopupTimeHourChoose.CustomPopupPlacementCallback += new CustomPopupPlacementCallback(TimeChoosePlacement_CallBack);

            // Subscribes to child-window key presses; UserControl_Unloaded removes the same
            // handler.
            RadioNotification.GetInstence().ChildWindowKeyDownEvent += SyncFileTaskControl_ChildWindowKeyDownEvent;
            if (this.DataContext is SyncFileTaskViewModel viewModel)
            {
                // Gives the view model a reference to this control so it can drive the slide
                // animation and the failure tip.
                viewModel.taskControl = this;
                // Mirrors the model-side selection into the mode combo box; if nothing is flagged,
                // the combo keeps its current index.
                var selectModel = viewModel.SyncModeList.FirstOrDefault(p => p.IsSelected);
                if (selectModel != null)
                {
                    CBSyncMode.SelectedIndex = viewModel.SyncModeList.IndexOf(selectModel);
                }
                // Does the same for the frequency combo box, using the first flagged frequency.
                selectModel = viewModel.SyncTimeList.FirstOrDefault(p => p.IsSelected);
                if (selectModel != null)
                {
                    CBSyncFreque.SelectedIndex = viewModel.SyncTimeList.IndexOf(selectModel);
                }
                selectModel = viewModel.SyncTimeList.FirstOrDefault(p => p.IsSelected);
                if (selectModel != null)
                {
                    // Walks the selected frequency's day list and stops at the first flagged day.
                    // A Day-type entry shows CBD at that index; any other type shows CBW. For
                    // example, if entry 4 is flagged with type Day, CBD becomes visible with
                    // SelectedIndex 4.
                    for (int i = 0; i < selectModel.SyncDayList.Count; i++)
                    {
                        if (selectModel.SyncDayList[i].IsSelected)
                        {
                            if (selectModel.SyncDayList[i].SyncDayType == SyncDayEnum.Day)
                            {
                                CBD.Visibility = Visibility.Visible;
                                CBD.SelectedIndex = i;
                            }
                            else
                            {
                                CBW.Visibility = Visibility.Visible;
                                CBW.SelectedIndex = i;
                            }
                            break;
                        }
                    }
                }
                // Pushes the current hour/minute choice into the view model once the selections
                // are restored.
                SetTimeText();
            }
            // Opens the task-name editor straight away, as if the name area had been clicked.
            Grid_PreviewMouseDown(null, null);
            // When the account's active field is not "true", the notice part is collapsed
            // entirely, not just disabled as in RadioButton_Checked.
            if (CloudManager.UserRealInfo.active != "true")
            {
                // 没升级账户
                PartNotice.Visibility = Visibility.Collapsed;
            }
            // Only the placement callback is attached here; whether Popup_NoSetting uses it
            // depends on its Placement mode.
            Popup_NoSetting.CustomPopupPlacementCallback += new CustomPopupPlacementCallback(NoSettingPlacement_CallBack);
        }

        /// <summary>
        /// Places the popup 24 units above the target. For a 200-wide popup over a 100-wide target,
        /// the default x is -(200 - 100 + 32) / 2 = -66. When the culture name contains "ar", x is
        /// -200 + 50 = -150.
        /// </summary>
        CustomPopupPlacement[] NoSettingPlacement_CallBack(Size popupSize, Size targetSize, Point offset)
        {
            CustomPopupPlacement[] placements = new CustomPopupPlacement[1];
            if (LanguageResManager.GetCultureDomainName().Contains("ar"))
            {
                placements[0] = new CustomPopupPlacement(new Point(-popupSize.Width + (targetSize.Width / 2d),
                    -popupSize.Height - 24),
                    PopupPrimaryAxis.None);
            }
            else
            {
                placements[0] = new CustomPopupPlacement(new Point(-(popupSize.Width - targetSize.Width + 32) / 2d,
                    -popupSize.Height - 24),
                    PopupPrimaryAxis.None);
            }
            return placements;
        }

        /// <summary>
        /// Places the hour/minute popup 16 units above the target, with x at -10. When the culture
        /// name contains "ar", the popup width is also subtracted, so a 120-wide popup gets x =
        /// -130.
        /// </summary>
        private CustomPopupPlacement[] TimeChoosePlacement_CallBack(Size popupSize, Size targetSize, Point offset)
        {
            CustomPopupPlacement[] placements = new CustomPopupPlacement[1];
            if (LanguageResManager.GetCultureDomainName().Contains("ar"))
            {
                placements[0] = new CustomPopupPlacement(new Point(-10 - popupSize.Width,
                    -popupSize.Height - 16),
                    PopupPrimaryAxis.None);
            }
            else
            {
                placements[0] = new CustomPopupPlacement(new Point(-10,
                    -popupSize.Height - 16),
                    PopupPrimaryAxis.None);
            }
            return placements;
        }

        /// <summary>
        /// Offsets the date/time popup by (-4, -4) from the target. When the culture name contains
        /// "ar", x also subtracts the popup width, so a 150-wide popup gets -154.
        /// </summary>
        private CustomPopupPlacement[] DateTimeChoosePlacement_CallBack(Size popupSize, Size targetSize, Point offset)
        {
            CustomPopupPlacement[] placements = new CustomPopupPlacement[1];
            if (LanguageResManager.GetCultureDomainName().Contains("ar"))
            {
                placements[0] = new CustomPopupPlacement(new Point(-4 - popupSize.Width, -4),
                    PopupPrimaryAxis.None);
            }
            else
            {
                placements[0] = new CustomPopupPlacement(new Point(-4, -4),
                    PopupPrimaryAxis.None);
            }
            return placements;
        }

        /// <summary>
        /// A click on the panel ends name editing by hiding the edit box and showing the label
        /// again; the typed text is not validated here.
        /// </summary>
        private void StackPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.EditT.Visibility == Visibility.Visible)
            {
                this.EditT.Visibility = Visibility.Hidden;
                this.TaskName.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Scrolls the hour list so the checked hour sits at the top, 36 units per index, so index
        /// 5 gives offset 180. It then validates the combination only when both an hour and a
        /// minute are flagged. SetTimeText runs in every case, even when the sender or DataContext
        /// has an unexpected type.
        /// </summary>
        private void HourButton_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton radio)
            {
                if (radio.DataContext is SyncChooseTimeModel model)
                {
                    if (this.DataContext is SyncFileTaskViewModel context)
                    {
                        int index = context.HourList.IndexOf(model);
                        SCHour.ScrollToVerticalOffset(index * 36d);
                        var hourModel = context.HourList.FirstOrDefault(p => p.IsSelected);
                        if (hourModel != null)
                        {
                            // 当前选中的小时
                            int hour = hourModel.TimeCount;
                            var minuteModel = context.MinuteList.FirstOrDefault(p => p.IsSelected);
                            if (minuteModel != null)
                            {
                                // 当前选中的分钟数
                                int minute = minuteModel.TimeCount;
                                context.CheckChooseTime(hour, minute);
                            }
                        }
                    }
                }
            }
            SetTimeText();
        }

        /// <summary>
        /// Scrolls the minute list the same way, 36 units per index, but does not call
        /// CheckChooseTime as the hour handler does. It then refreshes the time text.
        /// </summary>
        private void MinuteButton_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton radio)
            {
                if (radio.DataContext is SyncChooseTimeModel model)
                {
                    if (this.DataContext is SyncFileTaskViewModel context)
                    {
                        int index = context.MinuteList.IndexOf(model);
                        SCMinute.ScrollToVerticalOffset(index * 36d);
                    }
                }
            }
            SetTimeText();
        }

        /// <summary>
        /// 设置同步时间
        /// </summary>
        private void SetTimeText()
        {
            // Does nothing when DataContext is not the sync task view model.
            if (this.DataContext is SyncFileTaskViewModel context)
            {
                context.SetChooseTime();
            }
        }

        /// <summary>
        /// Uses a fixed 36-unit step whatever the wheel delta's size is; a negative delta (wheel
        /// down) moves the content down the list.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer viewer = sender as ScrollViewer;
            if (e.Delta < 0)
            {
                viewer.ScrollToVerticalOffset(viewer.VerticalOffset + 36);
            }
            else
            {
                viewer.ScrollToVerticalOffset(viewer.VerticalOffset - 36);
            }
        }

        /// <summary>
        /// Set by Grid_MouseEnter and cleared by Grid_MouseLeave and on window deactivation.
        /// TimeTextBox_GotFocus opens the hour popup only when this is true, so focus gained while
        /// the pointer is outside that grid leaves the popup shut.
        /// </summary>
        bool isMouseEnter = false;

        private void TimeTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (this.isMouseEnter)
            {
                // Resets the hover colour that TimeT_MouseEnter applies, since a focused box uses
                // the normal line colour.
                this.TimeT.BorderBrush = LanguageResManager.GetBrushValue("TextBoxLineColor");
                PopupTimeHourChoose.PlacementTarget = this.TimeT;
                PopupTimeHourChoose.IsOpen = true;
            }
        }

        /// <summary>
        /// False once the pointer enters the hour or minute list, and true again on
        /// Border_MouseLeave. MainGrid_PreviewMouseDown closes the popup only while this is true,
        /// so clicks inside the lists don't close it.
        /// </summary>
        bool isCanClose = true;
        private void ScrollViewerHour_Enter(object sender, MouseEventArgs e)
        {
            TimeT.Focus();
            // Highlights the first two characters of the time box; for a text such as 08:30 that
            // is the hour part "08".
            TimeT.Select(0, 2);
            isCanClose = false;
        }

        private void ScrollViewerMinute_Enter(object sender, MouseEventArgs e)
        {
            TimeT.Focus();
            // Highlights characters 3 and 4, the minute part "30" of a text such as 08:30.
            TimeT.Select(3, 2);
            isCanClose = false;
        }

        private void MainGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isCanClose)
            {
                PopupTimeHourChoose.IsOpen = false;
            }
        }

        /// <summary>
        /// Starts true. When the panel is not in edit mode, its first size change is skipped, so
        /// the control is not resized to the panel's first measured size.
        /// </summary>
        bool isFirst = true;
        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (isFirst && (!isFromEdit))
            {
                isFirst = false;
                return;
            }
            // Copies the inner panel's rendered size onto the control so the host follows the
            // panel's growth or shrinking.
            this.Height = this.PartPanel.ActualHeight;
            this.Width = this.PartPanel.ActualWidth;
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            this.isCanClose = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // In edit mode the hosting window is closed first. In every mode the view control then
            // animates the panel back. Escape and Back call this with null arguments, which are
            // never read.
            if (isFromEdit)
            {
                if (childWindowModel != null)
                {
                    childWindowModel?.OnWindowClosedEvent(false);
                }
                else
                {
                    ChildWindowManager.GetInstance().CloseChildWindow();
                }
            }
            if (this.DataContext is SyncFileTaskViewModel viewModel)
            {
                viewModel.viewControl?.AnimationPanel(false);
            }
        }

        private void PopupTimeHourChoose_Opened(object sender, EventArgs e)
        {
        }

        private void PopupTimeHourChoose_Closed(object sender, EventArgs e)
        {
            // Moves the caret to the end, clearing the hour or minute highlight set when the
            // pointer entered a list.
            this.TimeT.Select(this.TimeT.Text.Length, 0);
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the icon opens the popup without the isMouseEnter check that the focus path
            // uses.
            PopupTimeHourChoose.PlacementTarget = this.TimeT;
            this.PopupTimeHourChoose.IsOpen = true;
        }

        #region Public Methods
        #region█ ChildBaseWindow_Deactivated

        /// <summary>
        /// Public so the hosting window can hook it to its Deactivated event. It clears
        /// isMouseEnter and closes the hour popup, which would otherwise stay open over other
        /// windows.
        /// </summary>
        public void ChildBaseWindow_Deactivated(object sender, EventArgs e)
        {
            isMouseEnter = false;
            PopupTimeHourChoose.IsOpen = false;
        }
        #endregion
        #endregion

        #region█ Private Methods
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            isMouseEnter = true;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            isMouseEnter = false;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removal works with a new delegate instance because delegates compare equal when
            // target and method match.
            RadioNotification.GetInstence().ChildWindowKeyDownEvent -= new RadioNotification.ChildWindowKeyDownHandler(SyncFileTaskControl_ChildWindowKeyDownEvent);
        }

        /// <summary>
        /// 子窗口键盘的处理
        /// </summary>
        private void SyncFileTaskControl_ChildWindowKeyDownEvent(KeyEventArgs e)
        {
            // Keys are ignored while the view control is animating, so Escape or Enter cannot
            // start a second transition mid-slide.
            if (this.DataContext is SyncFileTaskViewModel viewModel)
            {
                if (viewModel.viewControl?.isAnimation == true)
                {
                    return;
                }
            }
            // Escape and Back both cancel. Enter first commits an open name edit; otherwise it
            // behaves like the start button, including the non-VIP timer check.
            if (e.Key == Key.Escape)
            {
                Cancel_Click(null, null);
            }
            else if (e.Key == Key.Enter)
            {
                if (this.EditT.Visibility == Visibility.Visible)
                {
                    EditT.Visibility = Visibility.Hidden;
                    TaskName.Visibility = Visibility.Visible;
                }
                else
                {
                    Button_Click(null, null);
                }
            }
            else if (e.Key == Key.Back)
            {
                Cancel_Click(null, null);
            }

        }

        /// <summary>
        /// Shows the time area. Accounts with isvipaccount set get the time settings; others see
        /// only the tip, and Button_Click blocks the start while RBT is checked.
        /// </summary>
        private void RBT_Checked(object sender, RoutedEventArgs e)
        {
            TimeBorder.Visibility = Visibility.Visible;
            if (CloudManager.UserRealInfo.isvipaccount)
            {
                Part_SettingTimeTip.Visibility = Visibility.Collapsed;
                Part_SettingTime.Visibility = Visibility.Visible;
            }
            else
            {
                Part_SettingTime.Visibility = Visibility.Collapsed;
                Part_SettingTimeTip.Visibility = Visibility.Visible;
            }
        }

        private void RBT_Unchecked(object sender, RoutedEventArgs e)
        {
            // Hides the time area only; frequency selections stay as they are.
            TimeBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Reacts to a frequency choice by changing which date and time inputs are visible. Once
        /// shows the date picker and time box, Now stamps the current time, Monthly fills CBD, and
        /// any other frequency fills CBW.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems?.Count > 0)
            {
                if (e.AddedItems[0] is SyncModeModel model)
                {
                    // Blackouts are cleared before every branch, so leaving Once lifts the
                    // past-date block.
                    DPControl.BlackoutDates.Clear();
                    if (model.SyncFrequency == ETSFrequency.Once)
                    {
                        // 设置只能选择当前日期之后的日期
                        try
                        {
                            // This call can throw, for instance when the picker's current date
                            // falls in the blocked range; the error is logged and the layout still
                            // switches.
                            DPControl.BlackoutDates.AddDatesInPast();
                        }
                        catch (Exception ex)
                        {
                            ToolHelper.SysLog.LogMessager.WriteInfo("Add dates in past error,message:" + ex.Message);
                        }
                        DPControl.Visibility = Visibility.Visible;
                        TimeT.Visibility = Visibility.Visible;
                        CBD.Visibility = Visibility.Collapsed;
                        CBW.Visibility = Visibility.Collapsed;
                    }
                    else if (model.SyncFrequency == ETSFrequency.Now)
                    {
                        // 同步限立即同步则更新time为当前时间
                        if (this.DataContext is SyncFileTaskViewModel viewModel)
                        {
                            // Now stamps the view model with the current moment, including the
                            // time of day.
                            viewModel.SelectedTime = DateTime.Now;
                        }
                        DPControl.Visibility = Visibility.Collapsed;
                        TimeT.Visibility = Visibility.Visible;
                        CBD.Visibility = Visibility.Collapsed;
                        CBW.Visibility = Visibility.Collapsed;
                    }
                    else if (model.SyncFrequency == ETSFrequency.Monthly)
                    {
                        DPControl.Visibility = Visibility.Collapsed;
                        CBD.Visibility = Visibility.Visible;
                        CBW.Visibility = Visibility.Collapsed;
                        // Items are rebuilt from the chosen frequency's day list each time. Index
                        // 0 is chosen only when the cleared list has no selection, so a day
                        // restored in Loaded can survive.
                        CBD.Items?.Clear();
                        foreach (SyncModeModel model1 in model.SyncDayList)
                        {
                            CBD.Items.Add(model1);
                        }
                        if (CBD.SelectedIndex == -1)
                        {
                            CBD.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        // Every frequency other than Once, Now or Monthly uses the weekday list
                        // CBW.
                        DPControl.Visibility = Visibility.Collapsed;
                        CBD.Visibility = Visibility.Collapsed;
                        CBW.Visibility = Visibility.Visible;
                        CBW.Items?.Clear();
                        foreach (SyncModeModel model1 in model.SyncDayList)
                        {
                            CBW.Items.Add(model1);
                        }
                        if (CBW.SelectedIndex == -1)
                        {
                            CBW.SelectedIndex = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts a picked day into SelectedTime. A Day-type entry parses its Title, falls back
        /// to today's day number and is clamped to the current month, giving midnight of that date.
        /// For example, Title "31" in a 30-day month gives day 30, but TimeTitle still shows 31.
        /// </summary>
        private void CBD_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems?.Count > 0)
            {
                if (e.AddedItems[0] is SyncModeModel model)
                {
                    if (this.DataContext is SyncFileTaskViewModel viewModel)
                    {
                        int day = 0;
                        if (model.SyncDayType == SyncDayEnum.Day)
                        {
                            if (!Int32.TryParse(model.Title, out day))
                            {
                                day = DateTime.Now.Day;
                            }
                            viewModel.SelectedTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, Math.Min(day, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month)));
                            model.TimeTitle = day.ToString();
                        }
                        else
                        {
                            // GetHashCode on an enum yields its integer value, so this steps back
                            // to the Sunday of the current week while keeping the current time of
                            // day. The next line adds SyncDayType's integer as days; on a
                            // Wednesday, a value of 5 gives that week's Friday.
                            var temp = DateTime.Now.AddDays(-DateTime.Now.DayOfWeek.GetHashCode());
                            viewModel.SelectedTime = temp.AddDays(model.SyncDayType.GetHashCode());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the chosen sync mode and relies on one channel being flagged in SyncPassList. A
        /// non-timer channel forces IsNowChecked and hides RBT. A timer channel re-runs
        /// CheckFrequenceEnable, because the allowed frequencies depend on the mode.
        /// </summary>
        private void SelectSyncMode_Changed(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems?.Count > 0)
            {
                if (e.AddedItems[0] is SyncModeModel model)
                {
                    if (this.DataContext is SyncFileTaskViewModel viewModel)
                    {
                        viewModel.SelectSyncModel = e.AddedItems[0] as SyncModeModel;
                        var pass = viewModel.SyncPassList.FirstOrDefault(p => p.IsSelected);

                        if (pass.SyncPass != ETSChannel.Timer)
                        {
                            viewModel.IsNowChecked = true;
                            RBT.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            RBT.Visibility = Visibility.Visible;
                            CheckFrequenceEnable();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Offsets a popup by (-16, -12). When the culture name contains "ar", x is
        /// -popupSize.Width + 16, so a 100-wide popup gets x = -84.
        /// </summary>
        private CustomPopupPlacement[] PlacementCallBack(Size popupSize, Size targetSize, Point offset)
        {
            CustomPopupPlacement[] placements = new CustomPopupPlacement[1];
            if (LanguageResManager.GetCultureDomainName().Contains("ar"))
            {
                placements[0] = new CustomPopupPlacement(new Point(-popupSize.Width + (16), -12), PopupPrimaryAxis.None);
            }
            else
            {
                placements[0] = new CustomPopupPlacement(new Point(-16, -12), PopupPrimaryAxis.None);
            }
            return placements;
        }

        /// <summary>
        /// A new date can make the held hour and minute invalid, so they are checked again before
        /// the time text is refreshed.
        /// </summary>
        private void DPControl_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext is SyncFileTaskViewModel viewModel)
            {
                var hourModel = viewModel.HourList.FirstOrDefault(p => p.IsSelected);
                if (hourModel != null)
                {
                    // 当前选中的小时
                    int hour = hourModel.TimeCount;
                    var minuteModel = viewModel.MinuteList.FirstOrDefault(p => p.IsSelected);
                    if (minuteModel != null)
                    {
                        // 当前选中的分钟数
                        int minute = minuteModel.TimeCount;
                        viewModel.CheckChooseTime(hour, minute);
                    }
                }
                SetTimeText();
            }
        }

        /// <summary>
        /// 编辑框失去焦点，设置同步时间
        /// </summary>
        private void TimeT_LostFocus(object sender, RoutedEventArgs e)
        {
            // Saves SyncTime before parsing the typed text. If CheckChooseTime rejects the text,
            // the saved value is restored, undoing any partial change it made.
            if (this.DataContext is SyncFileTaskViewModel viewModel)
            {
                var time = viewModel.SyncTime;
                if (!viewModel.CheckChooseTime(this.TimeT.Text))
                {
                    viewModel.SyncTime = time;
                }
            }
        }

        private void TimeT_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hover colour is applied only while the box is unfocused, so a focused box keeps
            // its normal line colour.
            if (!this.TimeT.IsFocused)
            {
                this.TimeT.BorderBrush = LanguageResManager.GetBrushValue("Normal_PressedFontColor");
            }
        }

        private void TimeT_MouseLeave(object sender, MouseEventArgs e)
        {
            this.TimeT.BorderBrush = LanguageResManager.GetBrushValue("TextBoxLineColor");
        }

        /// <summary>
        /// Marks the query handled without setting CanExecute, which stays false, so the bound
        /// command is reported unavailable and the query routes no further.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A non-VIP account with timer frequency checked gets the explanation popup and no
            // task is created.
            if (RBT.IsChecked == true && !CloudManager.UserRealInfo.isvipaccount)
            {
                this.Popup_NoSetting.IsOpen = true;
                return;
            }
            // Tags the start part while creation runs; AnimationSlide and ShowFailedTip clear the
            // tag again.
            Part_Start.Tag = "true";
            if (this.DataContext is SyncFileTaskViewModel viewModel)
            {
                viewModel.OnCommandCreateSync();
            }
        }

        private void SyncTaskHelp_Click(object sender, RoutedEventArgs e)
        {
            // Defaults to 1. Sync with left2right gives 2, and Merge with right2left gives 3;
            // every other combination, including a missing mode, keeps 1.
            int helpMode = 1; // 顺序同步
            if (this.DataContext is SyncFileTaskViewModel viewModel && viewModel.SelectSyncModel != null)
            {
                if (viewModel.SelectSyncModel.SyncMode == ETSMode.Sync)
                {
                    if (viewModel.SelectSyncModel.SyncConflict == ETSConflict.right2left)
                    {
                        helpMode = 1;
                    }
                    else if (viewModel.SelectSyncModel.SyncConflict == ETSConflict.left2right)
                    {
                        helpMode = 2; // 单向上传
                    }
                }
                else if (viewModel.SelectSyncModel.SyncMode == ETSMode.Merge)
                {
                    if (viewModel.SelectSyncModel.SyncConflict == ETSConflict.right2left)
                    {
                        // 双向同步
                        helpMode = 3;
                    }
                }
            }
            OpenWebHeper.GetInstance().OpenSyncHelpWebPage(helpMode);
        }

        /// <summary>
        /// For Sync mode with left2right conflict, Once is the only frequency allowed: it is
        /// selected and all others are disabled and deselected. Any other mode re-enables every
        /// frequency but leaves the selections untouched.
        /// </summary>
        private void CheckFrequenceEnable()
        {
            if (this.DataContext is SyncFileTaskViewModel viewModel)
            {
                if (viewModel.SelectSyncModel?.SyncMode == ETSMode.Sync && viewModel.SelectSyncModel.SyncConflict == ETSConflict.left2right)
                {
                    foreach (var freqModel in viewModel.SyncTimeList)
                    {
                        if (freqModel.SyncFrequency == ETSFrequency.Once)
                        {
                            freqModel.IsSelected = true;
                        }
                        else
                        {
                            freqModel.IsRBEnabled = false;
                            freqModel.IsSelected = false;
                        }
                    }
                }
                else
                {
                    foreach (var freqModel in viewModel.SyncTimeList)
                    {
                        freqModel.IsRBEnabled = true;
                    }
                }
            }
        }
        /// <summary>
        /// Runs on the UI dispatcher so callers off that thread can use it, and does nothing
        /// without a current Application.
        /// </summary>
        public void AnimationSlide(UserControl userControl, bool isShow)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (isShow)
                    {
                        // On show, the start tag is cleared and the incoming control is placed
                        // before the slide, so it is visible as the panel moves in.
                        Part_Start.Tag = null;
                        this.Part_Content.Child = userControl;
                    }
                    ThicknessAnimation ta = new ThicknessAnimation();
                    // Showing slides the wrapper left to a margin of -12 - 700 - 12 = -724; hiding
                    // returns it to 0.
                    ta.To = (isShow ? new Thickness(-12 - 700 - 12, 0, 0, 0) : new Thickness(0, 0, 0, 0));
                    ta.Duration = TimeSpan.FromMilliseconds(230);
                    // On hide, the child is removed only after the 230 ms animation finishes, so
                    // the content stays visible while it slides out.
                    ta.Completed += (s, a) =>
                    {
                        if (!isShow)
                        {
                            this.Part_Content.Child = null;
                        }
                    };
                    // SnapshotAndReplace starts from the current animated value, so a reversal
                    // mid-slide continues smoothly.
                    this.Part_WP.BeginAnimation(Grid.MarginProperty, ta, HandoffBehavior.SnapshotAndReplace);
                }));
            }
        }

        private void GetMoreTraffic_Click(object sender, RoutedEventArgs e)
        {
            OpenWebHeper.GetInstance().OpenFormalBuyTraffic();
        }

        private void UpgradeAccount_Click(object sender, RoutedEventArgs e)
        {
            OpenWebHeper.GetInstance().OpenActivityBuy();
        }

        /// <summary>
        /// Clears the start tag so the start part returns to normal, then shows the localized
        /// edit-failure message in a flyout anchored on P_TipBorder.
        /// </summary>
        public void ShowFailedTip()
        {
            Part_Start.Tag = null;
            string tipString = LanguageResManager.GetResourceValue("Error_EditSyncTake");
            MainTipsManager.OpenFlayOutTip(this.P_TipBorder, true, false, tipString);
        }
        #endregion
    }
}
