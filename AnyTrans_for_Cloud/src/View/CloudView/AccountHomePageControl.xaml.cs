using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel;

namespace AnyTrans_for_Cloud.View.CloudView
{
    /// <summary>
    /// The account's home page: account and activity, recently used drives, recent files; bound to
    /// AccountHomePageControlViewModel
    /// </summary>
    public partial class AccountHomePageControl : UserControl
    {
        public AccountHomePageControl()
        {
            InitializeComponent();
        }

        private AccountHomePageControlViewModel ViewModel
        {
            get { return DataContext as AccountHomePageControlViewModel; }
        }

        private void CloudPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The number of recent drives shown depends on the width and is worked out again on
            // every resize.
            ViewModel?.SetRecentlyVisitsCount(e.NewSize.Width);
        }

        private void HistoryPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The number of recent files depends on both the width and the height.
            ViewModel?.SetFrequentVisitsCount(e.NewSize.Width, e.NewSize.Height);
        }

        /// <summary>
        /// The right-click menu of a recent file
        /// </summary>
        private void HistoryItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloudDetailEntityModel item = (sender as FrameworkElement)?.DataContext as CloudDetailEntityModel;
            if (item == null || ViewModel == null)
            {
                return;
            }
            // FileMenuList is opened after CreateToolButon is given this item. Keep that order so
            // the menu matches the item.
            ViewModel.CreateToolButon(item);
            CloudDetailControl.OpenMenu(ViewModel.FileMenuList);
        }
    }
}
