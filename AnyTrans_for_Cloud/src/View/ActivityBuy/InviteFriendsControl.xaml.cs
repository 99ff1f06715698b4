using System.Windows;
using System.Windows.Controls;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.ChildWindow;
using AnyTrans_for_Cloud.ViewModel.ActivityBuyViewModel;

namespace AnyTrans_for_Cloud.View.ActivityBuy
{
    /// <summary>
    /// The invitation link and the friends who joined; bound to InviteFriendsViewModel
    /// </summary>
    public partial class InviteFriendsControl : UserControl
    {
        public InviteFriendsControl()
        {
            InitializeComponent();
        }

        private void CopyLink_Click(object sender, RoutedEventArgs e)
        {
            string url = (DataContext as InviteFriendsViewModel)?.ShareURL;
            // An empty link leaves the clipboard untouched.
            if (!string.IsNullOrEmpty(url))
            {
                Clipboard.SetText(url);
            }
        }

        /// <summary>
        /// Invites friends by e-mail, then reloads who joined
        /// </summary>
        private void InviteEmail_Click(object sender, RoutedEventArgs e)
        {
            // The reload runs once OpenChildWindow returns.
            ChildWindowManager.GetInstance().OpenChildWindow(new InviteEmailControl());
            (DataContext as InviteFriendsViewModel)?.LoadInviteFriends();
        }
    }
}
