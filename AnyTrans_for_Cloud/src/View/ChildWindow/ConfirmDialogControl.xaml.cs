/*
 * Generic confirm dialog content. The constructor picks button captions and layout from a
 * ButtonTypeEnum and shows or hides the title and tip texts. The result is reported through
 * ChildWindowModel.OnWindowClosedEvent: BY gives (true, false) and BN gives (false, false). Enter
 * and Escape reach it through the shared RadioNotification key event and are mapped onto those two
 * handlers. The height is recomputed from the content size plus BW's height and margin.
 */
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AnyTrans_for_Cloud.View.ChildWindow
{
    /// <summary>
    /// ConfirmDialogControl.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmDialogControl : UserControl
    {
        private ChildWindowModel windowModel;
        public ConfirmDialogControl()
        {
            InitializeComponent();
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
        }

        /// <summary>
        /// InitializeComponent must run before SetButtonContent and the Title/Tip assignments,
        /// because they touch named XAML elements.
        /// </summary>
        public ConfirmDialogControl(ChildWindowModel childWindow,ButtonTypeEnum buttonType, string titleMessage, string tipsMessage)
        {
            this.windowModel = childWindow;
            InitializeComponent();
            SetButtonContent(buttonType);
            // A null or empty title collapses the element instead of showing blank space. The tip
            // is handled the same way.
            if (string.IsNullOrEmpty(titleMessage))
                Title.Visibility = Visibility.Collapsed;
            else
                this.Title.Text = titleMessage;
            if (string.IsNullOrEmpty(tipsMessage))
                Tip.Visibility = Visibility.Collapsed;
            else
                this.Tip.Text = tipsMessage;
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
            // Subscribes here and unsubscribes on Unloaded, so keys are handled only while the
            // dialog is shown.
            RadioNotification.GetInstence().ChildWindowKeyDownEvent += ConfirmDialogControl_ChildWindowKeyDownEvent;
        }

        private void ConfirmDialogControl_ChildWindowKeyDownEvent(KeyEventArgs e)
        {
            // Return always means BY and reports true.
            if (e.Key == Key.Return)
            {
                BY_Click(null, null);
            }
            else if (e.Key == Key.Escape)
            {
                // Escape calls BN_Click even for single-button types where BN is collapsed, so it
                // still reports false.
                BN_Click(null, null);
            }
        }

        private void SetButtonContent(ButtonTypeEnum buttonType)
        {
            // Single-button types (Ok, Yes, IKnown) collapse BN and centre BW. Two-button types
            // show BN and right-align BW.
            switch (buttonType)
            {
                case ButtonTypeEnum.Ok:
                    BY.Visibility = Visibility.Visible;
                    BY.Content = LanguageResManager.GetResourceValue("Button_Ok");
                    BN.Visibility = Visibility.Collapsed;
                    BW.HorizontalAlignment = HorizontalAlignment.Center;
                    break;
                case ButtonTypeEnum.OkCancel:
                    BY.Visibility = Visibility.Visible;
                    BY.Content = LanguageResManager.GetResourceValue("Button_Ok");
                    BN.Visibility = Visibility.Visible;
                    BN.Content = LanguageResManager.GetResourceValue("Button_Cancel");
                    BW.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
                case ButtonTypeEnum.Yes:
                    BY.Visibility = Visibility.Visible;
                    BY.Content = LanguageResManager.GetResourceValue("Button_Yes");
                    BN.Visibility = Visibility.Collapsed;
                    BW.HorizontalAlignment = HorizontalAlignment.Center;
                    break;
                case ButtonTypeEnum.YesNO:
                    BY.Visibility = Visibility.Visible;
                    BY.Content = LanguageResManager.GetResourceValue("Button_Yes");
                    BN.Visibility = Visibility.Visible;
                    BN.Content = LanguageResManager.GetResourceValue("Button_No");
                    BW.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
                case ButtonTypeEnum.IKnown:
                    BY.Visibility = Visibility.Visible;
                    BY.Content = LanguageResManager.GetResourceValue("Button_IKnown");
                    BN.Visibility = Visibility.Collapsed;
                    BW.HorizontalAlignment = HorizontalAlignment.Center;
                    break;
                // CancelUpload and CancelReload reuse the two-button layout with resource captions
                // for BY. BN still reads Button_Cancel.
                case ButtonTypeEnum.CancelUpload:
                    BY.Visibility = Visibility.Visible;
                    BY.Content = LanguageResManager.GetResourceValue("Mouse_Right_Menu_3");
                    BN.Visibility = Visibility.Visible;
                    BN.Content = LanguageResManager.GetResourceValue("Button_Cancel");
                    BW.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
                case ButtonTypeEnum.CancelReload:
                    BY.Visibility = Visibility.Visible;
                    BY.Content = LanguageResManager.GetResourceValue("NOData_Failed_Retry");
                    BN.Visibility = Visibility.Visible;
                    BN.Content = LanguageResManager.GetResourceValue("Button_Cancel");
                    BW.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
                // Any other value leaves BY, BN and BW as declared in XAML.
                default:
                    break;
            }
        }

        private void BN_Click(object sender, RoutedEventArgs e)
        {
            // Without a window model, for example with the parameterless constructor, both buttons
            // do nothing.
            if (windowModel != null)
            {
                windowModel.OnWindowClosedEvent(false, false);
            }
        }

        private void BY_Click(object sender, RoutedEventArgs e)
        {
            if (windowModel != null)
            {
                windowModel.OnWindowClosedEvent(true, false);
            }
        }

        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Content no taller than CB.MinHeight snaps the control to its own MinHeight.
            if (e.NewSize.Height > CB.MinHeight)
            {
                // Adds BW's height, its top margin and a fixed 40. Content of 120 with BW at 32
                // high and a 20 top margin gives 212.
                this.Height = e.NewSize.Height + BW.ActualHeight + BW.Margin.Top + 40;
            }
            else
            {
                this.Height = this.MinHeight;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with the constructor's subscription so an unloaded dialog stops reacting to
            // Enter and Escape.
            RadioNotification.GetInstence().ChildWindowKeyDownEvent -= ConfirmDialogControl_ChildWindowKeyDownEvent;
        }
    }
}
