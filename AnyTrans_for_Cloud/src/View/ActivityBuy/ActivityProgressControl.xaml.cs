using System.Windows;
using System.Windows.Controls;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.ChildWindow;
using AnyTrans_for_Cloud.ViewModel.ActivityBuyViewModel;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel;

namespace AnyTrans_for_Cloud.View.ActivityBuy
{
    /// <summary>
    /// The account's traffic, premium state and activity tasks on the home page; bound to ActivityProgressViewModel
    /// </summary>
    public partial class ActivityProgressControl : UserControl
    {
        public ActivityProgressControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loaded fires again each time the control returns to the visual tree, so the user detail
        /// is reloaded every time.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ActivityProgressViewModel)?.ReloadUserDetail();
        }

        /// <summary>
        /// Opens the activity tasks window with the tasks of this panel
        /// </summary>
        private void AllTasks_Click(object sender, RoutedEventArgs e)
        {
            ActivityProgressViewModel viewModel = DataContext as ActivityProgressViewModel;
            // Without the view model there are no tasks to show, so nothing opens.
            if (viewModel != null)
            {
                ActivityTaskViewModel taskViewModel = new ActivityTaskViewModel { TaskCollection = viewModel.AvtivityCollection };
                ChildWindowManager.GetInstance().OpenChildWindow(new ActivityTaskControl { DataContext = taskViewModel });
            }
        }
    }
}
