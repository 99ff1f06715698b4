/*
 * Collects invitee email addresses as removable chips and sends them together in one background
 * request. Typed text is checked by MatchInputTextIsEmail. On Enter, Space, a separator key or
 * loss of focus, CreateInputEmailToView turns it into a Border whose Tag holds the address,
 * inserted before BoxPanel's last child. Backspace on empty text pulls the newest chip back into
 * the text box, and each chip's close button removes it. Send_Click and the Return key run
 * SendFriendsEmail, which gathers the chip tags and calls CloudManager off the UI thread. On
 * success it slides Part_WP to a success view, which Continue_Click slides back after clearing the
 * chips.
 */
using AnyTrans_for_Cloud.Utilities;
using CloudModernUI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using CloudManagerment;
using ToolHelper;
using ToolHelper.SysLog;
using System.Windows.Interop;

namespace AnyTrans_for_Cloud.View.ChildWindow
{
    /// <summary>
    /// InviteEmailControl.xaml 的交互逻辑
    /// </summary>
    public partial class InviteEmailControl
    {
        /// <summary>
        /// Upper bound on BoxPanel.Children.Count, counting chips plus the panel's trailing child.
        /// Once the count reaches 11 the text box is disabled, so at most ten chips sit beside that
        /// child.
        /// </summary>
        private int inviteCount = 11;

        public InviteEmailControl()
        {
            InitializeComponent();
            RadioNotification.GetInstence().ChildWindowKeyDownEvent += new RadioNotification.ChildWindowKeyDownHandler(InviteEmailControl_ChildWindowKeyDownEvent);
        }
        /// <summary>
        /// Keys arrive from the shared RadioNotification hub rather than from this control's own
        /// input events: Return sends as if the button were clicked, and Escape closes the child
        /// window.
        /// </summary>
        void InviteEmailControl_ChildWindowKeyDownEvent(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Null sender and args are fine here because Send_Click reads neither.
                Send_Click(null, null);
            }
            else if (e.Key == Key.Escape)
            {
                ChildWindowManager.GetInstance().CloseChildWindow();
            }
        }
        private void txtInput_Loaded(object sender, RoutedEventArgs e)
        {
            var tempSize = BoxPanel.ActualWidth;
            // The handler is attached only when the text box loads, so every later key in it
            // passes through TxtInput_PreviewKeyDown first.
            txtInput.PreviewKeyDown += new KeyEventHandler(TxtInput_PreviewKeyDown);
        }
        //输入邮箱字符串处理
        private void TxtInput_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A separator key commits the text as a chip only when there is room (fewer than
            // inviteCount children) and the text matches the email pattern. Otherwise the key
            // reaches the text box as usual, so Space inside an unfinished address is typed
            // normally. Key.Oem1 is the semicolon key on a US layout.
            if ((e.Key == Key.Return || e.Key == Key.Space || e.Key == Key.Separator || e.Key == Key.Oem1) && BoxPanel.Children != null && BoxPanel.Children.Count < inviteCount && MatchInputTextIsEmail(txtInput.Text))
            {
                CreateInputEmailToView();
                // The chip that brings the count to inviteCount disables further typing;
                // CloseBtn_Click, Backspace and Continue_Click re-enable it.
                if (BoxPanel.Children.Count >= inviteCount)
                {
                    txtInput.IsEnabled = false;
                }
                // Marking the key handled keeps the Return, Space or semicolon out of the
                // just-cleared text box.
                e.Handled = true;
            }
            //退格键处理
            else if (e.Key == Key.Back)
            {
                // Backspace pops a chip only when no text is left; with text present it deletes
                // characters as usual.
                if (string.IsNullOrEmpty(txtInput.Text))
                {
                    BackInputEmail();
                    // Popping a chip frees a slot, so typing is allowed again below the limit.
                    if (BoxPanel.Children != null && BoxPanel.Children.Count < inviteCount)
                    {
                        txtInput.IsEnabled = true;
                    }
                    e.Handled = true;
                }
            }
        }

        //验证输入内容是否匹配email格式
        private bool MatchInputTextIsEmail(string inputText)
        {
            if (string.IsNullOrEmpty(inputText))
            {
                return false;
            }

            bool bMatch = false;
            try
            {
                Regex reg = new Regex(@"^\s*([A-Za-z0-9_-]+(\.\w+)*@(\w+\.)+\w{2,5})\s*$");
                bMatch = reg.IsMatch(inputText);
            }
            catch (Exception ex)
            {
                bMatch = false;
                // Any regex exception is logged and counted as not an email.
                LogMessager.WriteInfo("Match is email exception:" + ex.Message);
            }
            return bMatch;
        }
        //删除框中最后一个邮箱地址
        private void BackInputEmail()
        {
            // Chips sit before the panel's last child, so the newest chip is at Count - 2. With
            // fewer than two children there is no chip and nothing happens.
            int TextBox_Index = BoxPanel.Children.Count - 2;
            if (TextBox_Index < 0)
            {
                return;
            }
            if (BoxPanel.Children != null && BoxPanel.Children.Count > 0)
            {
                System.Windows.UIElement context = BoxPanel.Children[TextBox_Index];
                // Only a Border counts as a chip; any other child at that position is left in
                // place.
                if ((context as System.Windows.Controls.Border) != null)
                {
                    System.Windows.Controls.Border back = context as System.Windows.Controls.Border;
                    BoxPanel.Children.RemoveAt(TextBox_Index);
                    var inputEmail = back.Tag == null ? "" : back.Tag.ToString();
                    // The removed address becomes editable text with the caret at its end, so
                    // further Backspace presses keep deleting from it.
                    txtInput.Text = inputEmail;
                    txtInput.SelectionStart = txtInput.Text.Length;
                }
            }
        }

        //创建输入框中的email控件
        private void CreateInputEmailToView()
        {
            Convert.ToInt32(txtInput.Tag);
            var emailText = txtInput.Text;
            // Each chip is a Border whose Tag carries the address; SendFriendsEmail,
            // BackInputEmail and CloseBtn_Click all read the address from this Tag, not from the
            // TextBlock.
            Border BorderBox = new Border();
            BorderBox.Tag = emailText;
            BorderBox.Margin = new System.Windows.Thickness(4, 2, 4, 2);
            BorderBox.Height = 22;
            BorderBox.Background = LanguageResManager.GetBrushValue("ShareInviteEmailBackground");
            System.Windows.Controls.DockPanel mainDockPanel = new System.Windows.Controls.DockPanel();
            mainDockPanel.VerticalAlignment = VerticalAlignment.Center;
            System.Windows.Controls.Button closeBox = new System.Windows.Controls.Button();
            var style = this.TryFindResource("closeBtnStyle");
            if (style != null)
            {
                closeBox.Style = (Style)style;
            }
            closeBox.VerticalAlignment = VerticalAlignment.Center;
            closeBox.Margin = new System.Windows.Thickness(6, 0, 6, 0);
            closeBox.Click += CloseBtn_Click;
            closeBox.Width = 10;
            closeBox.Height = 10;
            // Docking the close button to the right first lets the TextBlock fill the remaining
            // width and trim long addresses with an ellipsis.
            closeBox.SetValue(DockPanel.DockProperty, Dock.Right);
            mainDockPanel.Children.Add(closeBox);

            System.Windows.Controls.TextBlock textBlock = new System.Windows.Controls.TextBlock();
            textBlock.Text = emailText;
            textBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
            textBlock.Margin = new System.Windows.Thickness(6, 0, 6, 0);
            textBlock.Foreground = LanguageResManager.GetBrushValue("RoutineFontColor");
            mainDockPanel.Children.Add(textBlock);
            BorderBox.Child = mainDockPanel;
            // Inserting at Count - 1 keeps the last child at the end. For example, with 3 children
            // (2 chips plus the last), the new chip goes to index 2 and the former last child
            // moves to index 3.
            int index = BoxPanel.Children.Count - 1;
            BoxPanel.Children.Insert(index, BorderBox);
            // Clearing the text readies the box for the next address and lets a later Backspace
            // pop this chip.
            txtInput.Text = "";
        }
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Part_Error.Text = "";
            Part_Error.Visibility = Visibility.Hidden;
            Button removeBtn = sender as Button;
            // The chip is reached by walking Parent from the button: Button, then DockPanel, then
            // Border, the shape built in CreateInputEmailToView.
            if (removeBtn.Parent is DockPanel)
            {
                DockPanel closeContext = removeBtn.Parent as DockPanel;
                if (closeContext.Parent is Border)
                {
                    Border borderContext = closeContext.Parent as Border;
                    //删除分享的邮箱
                    if (BoxPanel.Children != null && BoxPanel.Children.Count > 0)
                    {
                        int index = -1;
                        for (var i = 0; i < BoxPanel.Children.Count; i++)
                        {
                            System.Windows.UIElement emailContext = BoxPanel.Children[i];
                            // The lookup compares Tag strings, so with duplicate addresses it
                            // stops at the first equal chip, while Remove below takes out the
                            // clicked Border itself. Tag.ToString expects every Border child to
                            // carry a Tag, which CreateInputEmailToView sets.
                            if (emailContext is Border && (emailContext as Border).Tag.ToString() == borderContext.Tag.ToString())
                            {
                                index = i;
                                break;
                            }
                        }
                        if (index >= 0)
                        {
                            BoxPanel.Children.Remove(borderContext);
                        }
                    }
                }
            }
            if (BoxPanel.Children != null && BoxPanel.Children.Count < inviteCount)
            {
                txtInput.IsEnabled = true;
                // With one child or none left there are no chips, so the placeholder tip is shown
                // again.
                if (BoxPanel.Children.Count <= 1)
                {
                    txtTips.Visibility = Visibility.Visible;
                }
            }
        }

        private void BoxPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click anywhere in the chip area moves focus to the text box and is marked handled.
            txtInput.Focus();
            e.Handled = true;
        }

        //文本框失去焦点
        private void txtInput_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the box commits a valid address as a chip, so an address typed without a
            // separator key is still sent. The tip returns only when there are no chips and no
            // text.
            if (BoxPanel.Children != null && BoxPanel.Children.Count < inviteCount)
            {
                if (MatchInputTextIsEmail(txtInput.Text))
                {
                    CreateInputEmailToView();
                    if (BoxPanel.Children.Count >= inviteCount)
                    {
                        txtInput.IsEnabled = false;
                    }
                }
                if (BoxPanel.Children.Count <= 1 && string.IsNullOrEmpty(txtInput.Text))
                {
                    txtTips.Visibility = Visibility.Visible;
                }
            }
        }

        private void txtInput_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus hides the placeholder and clears any earlier error.
            txtTips.Visibility = Visibility.Collapsed;
            Part_Error.Text = "";
            Part_Error.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Guard against overlapping sends: it is incremented on each attempt, so a second Return
        /// or click during a request returns at once. It is reset on the early returns and after
        /// the background request finishes.
        /// </summary>
        int buttonClickCount = 0;
        //发送分享的好友邮箱地址
        private void SendFriendsEmail()
        {
            if (++buttonClickCount > 1) return;
            if (BoxPanel.Children == null || BoxPanel.Children.Count == 0)
            {
                buttonClickCount = 0;
                invateBtn.Tag = null;
                return;
            }
            List<string> emails = new List<string>();
            // Only Border children are read as chips, empty tags are dropped, and each address is
            // trimmed of the whitespace the pattern allows.
            foreach (var child in BoxPanel.Children)
            {
                if (child is Border)
                {
                    var email = (child as Border).Tag;
                    if (email != null && !string.IsNullOrEmpty(email.ToString()))
                    {
                        emails.Add(email.ToString().Trim());
                    }
                    continue;
                }
            }
            // With no chips, any text still in the box was not accepted as a chip, so a format
            // error is shown instead of sending.
            if (emails.Count == 0)
            {
                if (!string.IsNullOrEmpty(txtInput.Text))
                {
                    Part_Error.Visibility = Visibility.Visible;
                    Part_Error.Text = LanguageResManager.GetResourceValue("Error_EmailFormatNotAllowed");
                }
                buttonClickCount = 0;
                invateBtn.Tag = null;
                return;
            }
            // The request runs on a new thread so the window stays responsive while CloudManager
            // works; the emails list is only read there.
            Thread t = new Thread(new ThreadStart(
                    delegate
                    {
                        var message = "";
                        var isInvite = CloudManager.InviteFriendsSendEmail(emails, out message);
                        // Once the application has shut down there is no dispatcher for UI
                        // updates, so only the guard is reset.
                        if (Application.Current == null)
                        {
                            buttonClickCount = 0;
                            return;
                        }
                        // Invoke is synchronous, so the result is shown before buttonClickCount is
                        // reset below, and a new send cannot start before then.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (isInvite)
                            {
                                var inviteText = "";
                                // Separate resource strings are used for one and for several
                                // recipients, and the count is passed as the format argument to
                                // both.
                                if (emails.Count > 1)
                                {
                                    inviteText = LanguageResManager.GetResourceValue("ActivityBuy_InviteFriendsWindow_SuccessTip1");
                                }
                                else
                                {
                                    inviteText = LanguageResManager.GetResourceValue("ActivityBuy_InviteFriendsWindow_SuccessTip");
                                }
                                Part_SuccessTip.Text = string.Format(inviteText, emails.Count);
                                AnimationWrapPanel(true);
                            }
                            else
                            {
                                string inviteText = "";
                                // A message returned by the cloud call takes priority over the
                                // generic error text.
                                if (!string.IsNullOrEmpty(message))
                                {
                                    inviteText = message;
                                }
                                else
                                {
                                    inviteText = LanguageResManager.GetResourceValue("ShareSettingException_Invate_Error");
                                }
                                Part_Error.Visibility = Visibility.Visible;
                                Part_Error.Text = inviteText;
                            }
                            // Clears the "true" set in Send_Click now that the request has
                            // finished.
                            invateBtn.Tag = null;
                        }));
                        buttonClickCount = 0;
                    }));
            t.Start();
        }

        //取消
        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            ChildWindowManager.GetInstance().CloseChildWindow();
        }
        //发送邀请
        private void Send_Click(object sender, RoutedEventArgs e)
        {
            Part_Error.Text = "";
            Part_Error.Visibility = Visibility.Hidden;
            // Tag marks a send in progress until SendFriendsEmail clears it on finishing or
            // refusing to send.
            invateBtn.Tag = "true";
            SendFriendsEmail();
        }

        private void AnimationWrapPanel(bool isComplete)
        {
            // Skips animating a control that is not loaded.
            if (!this.IsLoaded) return;
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ThicknessAnimation animation = new ThicknessAnimation();
                    animation.Duration = TimeSpan.FromMilliseconds(250);
                    // A -510 left margin shifts Part_WP to reveal the success view, and 0 returns
                    // it to the input view. SnapshotAndReplace starts from the current animated
                    // value and replaces any running margin animation.
                    animation.To = isComplete ? new Thickness(-510, 0, 0, 0) : new Thickness(0, 0, 0, 0);
                    Part_WP.BeginAnimation(WrapPanel.MarginProperty, animation, HandoffBehavior.SnapshotAndReplace);
                }));
            }
        }

        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            // Walks backwards so RemoveAt does not shift indices still to be visited. Every child
            // is removed except a TextBox whose Tag is "0", clearing all chips for a new round of
            // invites.
            for (int i = BoxPanel.Children.Count - 1; i >= 0; i--)
            {
                var item = BoxPanel.Children[i] as TextBox;
                if (item != null)
                {
                    if (item.Tag?.ToString() == "0")
                        continue;
                }
                BoxPanel.Children.RemoveAt(i);
            }
            txtInput.IsEnabled = true;
            txtTips.Visibility = Visibility.Visible;
            AnimationWrapPanel(false);
        }
    }
}
