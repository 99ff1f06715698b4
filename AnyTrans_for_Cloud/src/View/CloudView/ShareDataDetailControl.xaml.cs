using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AnyTrans_for_Cloud.LoadingWinControl;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel;

namespace AnyTrans_for_Cloud.View.CloudView
{
    /// <summary>
    /// The account's shares and starred shares; bound to ShareDataDetailViewModel
    /// </summary>
    public partial class ShareDataDetailControl : UserControl
    {
        private LoadingOverlay loadingOverlay;

        public ShareDataDetailControl()
        {
            InitializeComponent();
            // Bindings stay off the view model until the page is loaded; Loaded sets the
            // DataContext and Unloaded clears it again.
            rootGrid.DataContext = null;
        }

        /// <summary>
        /// Binds the page while it is shown: a list's view model is cached and shown again in a new page, and the
        /// controls it holds (no-data view, information) can sit in one page at a time
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs before the grid is bound, so the cached no-data view is free to be placed in
            // this page. A null ViewModel passes null.
            CloudDetailControl.Detach(ViewModel?.NoDataView);
            rootGrid.DataContext = DataContext;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unbinds while the page is off screen, so a cached view model is bound only to the
            // page that shows it.
            rootGrid.DataContext = null;
        }

        private ShareDataDetailViewModel ViewModel
        {
            get { return DataContext as ShareDataDetailViewModel; }
        }

        /// <summary>
        /// Covers the list with the loading animation
        /// </summary>
        public void VisibleLoadingView()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // Stops any overlay still running, so two overlays never run at once. Called on
                // the UI thread, the nested Dispatcher.Invoke runs at once.
                CollapsedLoadingView();
                LoadingControl.Visibility = Visibility.Visible;
                loadingOverlay = new LoadingOverlay(LoadingControl, loadingBorder);
            }));
        }

        public void CollapsedLoadingView()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                LoadingControl.Visibility = Visibility.Collapsed;
                if (loadingOverlay != null)
                {
                    loadingOverlay.StopLoadingOverlay();
                    loadingOverlay = null;
                }
            }));
        }

        private void checkedAll_Click(object sender, RoutedEventArgs e)
        {
            CloudDetailControl.CheckAll(ViewModel, sender);
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.UpdateSelectAllState();
                // SelectedItem is null when nothing is selected, which clears SelectedFileNode.
                ViewModel.SelectedFileNode = listView.SelectedItem as CloudDetailEntityModel;
            }
        }

        private void listView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloudDetailControl.ShowItemMenu(ViewModel, e);
        }
    }
}
