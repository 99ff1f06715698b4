using System.Windows;
using System.Windows.Controls;
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel;

namespace AnyTrans_for_Cloud.View.CloudView
{
    /// <summary>
    /// The add-drive page: the account's drives above the tiles of the services to add (a category shows its own); bound to AddControlViewModel
    /// </summary>
    public partial class AddCloudControl : UserControl
    {
        public AddCloudControl()
        {
            InitializeComponent();
        }

        private void Classify_Click(object sender, RoutedEventArgs e)
        {
            CloudClassifyMode classify = (sender as FrameworkElement)?.DataContext as CloudClassifyMode;
            AddControlViewModel viewModel = DataContext as AddControlViewModel;
            if (classify == null || viewModel == null)
            {
                return;
            }
            // Exactly one category stays selected.
            foreach (CloudClassifyMode item in viewModel.CloudClassifyList)
            {
                item.IsSelected = item == classify;
            }
            viewModel.SwitchClassifyCloud(classify);
            // The account's own drives show only under mycloud.
            myCloudPanel.Visibility = classify.CategoryEnum == CloudCategoryEnum.mycloud ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
