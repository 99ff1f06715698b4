/*
 * Hosts the activity-task child content: it closes the child window on Escape, sizes itself to its
 * content and fills in a tip from the user's VIP day count. Key presses arrive through the shared
 * RadioNotification ChildWindowKeyDownEvent rather than this control's own input events. Button
 * widths are kept equal across every task in the bound ActivityTaskViewModel.
 */
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace AnyTrans_for_Cloud.View.ChildWindow
{
    /// <summary>
    /// ActivityTaskControl.xaml 的交互逻辑
    /// </summary>
    public partial class ActivityTaskControl : UserControl
    {
        /// <summary>
        /// Widest task button width seen so far. It only ever grows from this starting value of
        /// 114.
        /// </summary>
        private Double acrivityButtonWidth = 114;
        public ActivityTaskControl()
        {
            InitializeComponent();
            // Subscribes as soon as the control is built, so Escape works before the first Loaded.
            RadioNotification.GetInstence().ChildWindowKeyDownEvent += ActivityTaskControl_ChildWindowKeyDownEvent;
            this.Loaded += (s, args) =>
            {
                // Removing before adding leaves exactly one subscription after the constructor's,
                // and restores it after an Unloaded/Loaded cycle without doubling it.
                RadioNotification.GetInstence().ChildWindowKeyDownEvent -= ActivityTaskControl_ChildWindowKeyDownEvent;
                RadioNotification.GetInstence().ChildWindowKeyDownEvent += ActivityTaskControl_ChildWindowKeyDownEvent;
            };
            // Detaches while unloaded so a closed control no longer reacts to keys.
            this.Unloaded += (s, args) => RadioNotification.GetInstence().ChildWindowKeyDownEvent -= ActivityTaskControl_ChildWindowKeyDownEvent;
        }

        private void ActivityTaskControl_ChildWindowKeyDownEvent(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                ChildWindowManager.GetInstance().CloseChildWindow();
            }
        }

        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Height = e.NewSize.Height;
        }

        private void ActivityButton_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Grow-only check. If the start is 114 and a button measures 130, every task gets 130.
            // A later 120 is ignored, so buttons never shrink back.
            if (e.NewSize.Width > acrivityButtonWidth)
            {
                acrivityButtonWidth = e.NewSize.Width;
                // The width is pushed to each item in TaskCollection so all task buttons share the
                // widest one. Without a matching view model it is only recorded.
                if (this.DataContext is ActivityTaskViewModel)
                {
                    (this.DataContext as ActivityTaskViewModel).TaskCollection.ToList().ForEach(p =>
                    {
                        p.TaskButtonWidth = acrivityButtonWidth;
                    });
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            string TipStr;
            int days = 0;
            // If DetailModel is absent, days stays 0.
            if (CloudManagerment.CloudManager.UserRealInfo.DetailModel != null)
            {
                days = CloudManagerment.CloudManager.UserRealInfo.DetailModel.vip_days;
            }
            // Only more than one day uses ActivityTask_Description1. Both 0 and 1 fall to
            // ActivityTask_Description.
            if (days > 1)
                TipStr = LanguageResManager.GetResourceValue("ActivityTask_Description1");
            else
                TipStr = LanguageResManager.GetResourceValue("ActivityTask_Description");
            // The chosen resource string is formatted with days as argument 0.
            Part_Tip.Text = string.Format(TipStr, days);
        }
    }
}
