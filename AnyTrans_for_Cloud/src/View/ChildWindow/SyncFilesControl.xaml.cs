using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using AnyTrans_for_Cloud.Caches;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;

namespace AnyTrans_for_Cloud.View.ChildWindow
{
    /// <summary>
    /// Sync dialog, first step: what to sync and where to; then slides to the task settings; bound to SyncFilesViewModel
    /// </summary>
    public partial class SyncFilesControl : UserControl
    {
        /// <summary>
        /// The panel is sliding
        /// </summary>
        public bool isAnimation;

        public SyncFilesControl()
        {
            InitializeComponent();
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
        }

        /// <summary>
        /// Slides to the task settings (isNext, with its control) or back to the choice
        /// </summary>
        public void AnimationPanel(bool isNext, SyncFileTaskControl taskControl = null)
        {
            // Callers may be off the UI thread; Invoke runs the body on it and waits for it to
            // finish.
            Dispatcher.Invoke(new Action(() =>
            {
                // The settings control goes in before the slide starts, so it is already in place
                // as it moves into view.
                if (isNext)
                {
                    Part_Content.Child = taskControl;
                }
                isAnimation = true;
                // A left margin of -700 moves the panel 700 px left, onto the settings; 0 brings
                // the choice back. Each slide takes 230 ms.
                ThicknessAnimation animation = new ThicknessAnimation(isNext ? new Thickness(-700, 0, 0, 0) : new Thickness(0), TimeSpan.FromMilliseconds(230));
                animation.Completed += (s, e) =>
                {
                    isAnimation = false;
                    // The settings are removed only after the slide back ends, so they stay
                    // visible while moving out.
                    if (!isNext)
                    {
                        Part_Content.Child = null;
                    }
                };
                // SnapshotAndReplace starts the slide from the current margin and replaces a slide
                // that is still running.
                Part_WP.BeginAnimation(MarginProperty, animation, HandoffBehavior.SnapshotAndReplace);
            }));
        }

        /// <summary>
        /// Shows an iCloud drive's folders in the trees once they are loaded
        /// </summary>
        public void CreateiCloudTreeView(iCLoudDriveDetailViewModel detailViewModel, CloudDetailEntityModel rootNode)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                sourceTree.Items.Refresh();
                targetTree.Items.Refresh();
            }));
        }

        /// <summary>
        /// Lists a folder of a tree when it is opened
        /// </summary>
        private void Tree_Expanded(object sender, RoutedEventArgs e)
        {
            LoadExpandedFolder(e);
        }

        /// <summary>
        /// Lists the drive folder of the tree item the Expanded event comes from
        /// </summary>
        internal static void LoadExpandedFolder(RoutedEventArgs e)
        {
            // OriginalSource is the item actually opened. Expanded bubbles up from nested items,
            // so the sender would be the tree itself.
            CloudDetailEntityModel node = (e.OriginalSource as TreeViewItem)?.DataContext as CloudDetailEntityModel;
            if (node != null)
            {
                // A drive with no cached view model loads nothing.
                ProgramViewModelCaches.GetInstance().GetCacheViewModelData(node.CloudIdentifyId)?.LoadCloudData(node, false);
            }
        }

        /// <summary>
        /// One target folder at a time
        /// </summary>
        private void TargetCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CloudDetailEntityModel node = (sender as FrameworkElement)?.DataContext as CloudDetailEntityModel;
            SyncFilesViewModel viewModel = DataContext as SyncFilesViewModel;
            if (node == null || viewModel == null)
            {
                return;
            }
            // Unchecking the previous target keeps at most one folder checked.
            if (viewModel.selectedTarget != null && viewModel.selectedTarget != node)
            {
                viewModel.selectedTarget.IsTargetChecked = false;
            }
            // A click that leaves the box unchecked clears the target.
            viewModel.selectedTarget = node.IsTargetChecked ? node : null;
            // Commands whose CanExecute depends on the target are asked again now, not at the next
            // input.
            CommandManager.InvalidateRequerySuggested();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            ChildWindowManager.GetInstance().CloseChildWindow();
        }
    }
}
