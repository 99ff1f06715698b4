/*
 * Child content for an authorization prompt that closes through its ChildWindowModel and answers
 * Enter and Escape via the shared RadioNotification key event. Enter runs the view model's
 * un-authorize command. Escape behaves like clicking the authorized button.
 */
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.Model.ActivityTask;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace AnyTrans_for_Cloud.View.ChildWindow
{
    /// <summary>
    /// AuthorizedControl.xaml 的交互逻辑
    /// </summary>
    public partial class AuthorizedControl : UserControl
    {
        /// <summary>
        /// Null when built with the parameterless constructor. In that case the button click does
        /// nothing.
        /// </summary>
        private ChildWindowModel childWindowModel;
        public AuthorizedControl()
        {
            InitializeComponent();
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
        }

        /// <summary>
        /// Only this constructor subscribes to the key event. The model is stored before
        /// InitializeComponent.
        /// </summary>
        public AuthorizedControl(ChildWindowModel childWindowModel)
        {
            this.childWindowModel = childWindowModel;
            InitializeComponent();
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
            RadioNotification.GetInstence().ChildWindowKeyDownEvent += AuthorizedControl_ChildWindowKeyDownEvent;
        }

        private void AuthorizedControl_ChildWindowKeyDownEvent(KeyEventArgs e)
        {
            // Return is acted on only when DataContext is an AuthorizedViewModel. Otherwise it is
            // ignored.
            if (e.Key == Key.Return)
            {
                if (this.DataContext is AuthorizedViewModel)
                {
                    (this.DataContext as AuthorizedViewModel).OnUnAuthorizedCommandMethod();
                }
            }
            else if (e.Key == Key.Escape)
            {
                // Escape reuses the click handler with null arguments, so it reports the same
                // result as the authorized button.
                AuthorizedBtn_Click(null, null);
            }
        }

        /// <summary>
        /// 根据内容动态改变控件高度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Height = e.NewSize.Height;
        }

        private void AuthorizedBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reports (true, false) to the window model, the same arguments as
            // ConfirmDialogControl's BY_Click.
            if (childWindowModel != null)
            {
                childWindowModel.OnWindowClosedEvent(true, false);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removed on Unloaded. There is no Loaded re-subscription, so keys stop being handled
            // after an unload.
            RadioNotification.GetInstence().ChildWindowKeyDownEvent -= AuthorizedControl_ChildWindowKeyDownEvent;
        }
    }
}
