/*
 * Lets the user pick a destination folder from a tree and returns it in selectFolder. It closes
 * through ChildWindowModel with true for OK or Return and false for Cancel or Escape. Selection
 * handlers keep selectFolder and nextBtn's enabled state in step with the tree. Expanding a node
 * passes that node's children to the CloudDetailControlViewModel in DataContext for loading. Key
 * handling comes from the shared RadioNotification hub; it is unsubscribed on Unloaded and
 * re-subscribed on Loaded.
 */
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;
using CloudModernUI.Controls;
using CloudObject.Model;
using CloudObject.Service;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Button = System.Windows.Controls.Button;

namespace AnyTrans_for_Cloud.View.ChildWindow
{
    /// <summary>
    /// MoveFileControl.xaml 的交互逻辑
    /// </summary>
    public partial class MoveFileControl
    {
        private ChildWindowModel _childWindow;
        /// <summary>
        /// The chosen folder, set by the selection handlers and by Return and cleared to null on
        /// Cancel or Escape; OK leaves the last selection in place.
        /// </summary>
        public CloudDetailEntityModel selectFolder;

        public MoveFileControl(ChildWindowModel childWindow)
        {
            _childWindow = childWindow;
            RadioNotification.GetInstence().ChildWindowKeyDownEvent += new RadioNotification.ChildWindowKeyDownHandler(RadioNotification_ChildWindowKeyDownEvent);
            // Unsubscribing on Unloaded stops a removed control from still reacting to Return and
            // Escape.
            this.Unloaded += (s, args) => RadioNotification.GetInstence().ChildWindowKeyDownEvent -= new RadioNotification.ChildWindowKeyDownHandler(RadioNotification_ChildWindowKeyDownEvent);
            InitializeComponent();
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
        }
        void RadioNotification_ChildWindowKeyDownEvent(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return does nothing until a folder is selected; once one is, it takes the
                // current tree selection and closes with true.
                if (FolderListView.SelectedItem != null)
                {
                    selectFolder = FolderListView.SelectedItem as CloudDetailEntityModel;
                    if (_childWindow != null)
                    {
                        _childWindow.OnWindowClosedEvent(true);
                    }
                }
            }
            else if (e.Key == Key.Escape)
            {
                selectFolder = null;
                if (_childWindow != null)
                {
                    _childWindow.OnWindowClosedEvent(false);
                }
            }
        }
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Source is ListView)
            {
                return;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding leaves exactly one subscription, whether the constructor's is
            // still present or was dropped by an earlier Unloaded.
            RadioNotification.GetInstence().ChildWindowKeyDownEvent -= new RadioNotification.ChildWindowKeyDownHandler(RadioNotification_ChildWindowKeyDownEvent);
            RadioNotification.GetInstence().ChildWindowKeyDownEvent += new RadioNotification.ChildWindowKeyDownHandler(RadioNotification_ChildWindowKeyDownEvent);
            // Focusing the tree lets keyboard selection start without a click.
            FolderListView.Focus();
        }


        /// <summary>
        /// OK按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (_childWindow != null)
            {
                // OK reports true without reading the tree, relying on selectFolder having been
                // set by the selection handlers.
                _childWindow.OnWindowClosedEvent(true);
            }
        }

        /// <summary>
        /// Cancel按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            selectFolder = null;
            if (_childWindow != null)
            {
                _childWindow.OnWindowClosedEvent(false);
            }
        }

        private void FolderListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // AddedItems[0] is the new selection. An event with no added item disables nextBtn but
            // leaves selectFolder unchanged.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                this.selectFolder = e.AddedItems[0] as CloudDetailEntityModel;
                nextBtn.IsEnabled = true;
            }
            else
            {
                nextBtn.IsEnabled = false;
            }
        }
        private void FolderListView_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem treeItem = e.OriginalSource as TreeViewItem;
            if (treeItem != null)
            {
                CloudDetailEntityModel itemModel = treeItem.DataContext as CloudDetailEntityModel;
                // Only nodes with entries in CouldMoveDataList trigger loading, each child being
                // passed to LoadCurrentChildNodeData. Nothing happens when DataContext is not a
                // CloudDetailControlViewModel.
                if (itemModel != null && itemModel.CouldMoveDataList.Count > 0)
                {
                    var cloudDetailModel = this.DataContext as CloudDetailControlViewModel;
                    if (cloudDetailModel != null)
                    {
                        foreach (var chilidNode in itemModel.CouldMoveDataList)
                        {
                            cloudDetailModel.LoadCurrentChildNodeData(chilidNode);
                        }
                    }
                }
            }
        }
        private void FolderListView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (FolderListView.SelectedItem != null)
            {
                // A selected item that is not a CloudDetailEntityModel disables nextBtn without
                // changing selectFolder.
                CloudDetailEntityModel _selectFolder = FolderListView.SelectedItem as CloudDetailEntityModel;
                if (_selectFolder != null)
                {
                    this.selectFolder = _selectFolder;
                    nextBtn.IsEnabled = true;
                }
                else
                {
                    nextBtn.IsEnabled = false;
                }
            }
            else
            {
                nextBtn.IsEnabled = false;
            }
        }

        private void WindowBorder_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Copies the border's new size onto the control so the control follows its content's
            // size.
            this.Height = e.NewSize.Height;
            this.Width = e.NewSize.Width;
        }
    }
}
