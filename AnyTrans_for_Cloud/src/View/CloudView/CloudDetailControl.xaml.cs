using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;

namespace AnyTrans_for_Cloud.View.CloudView
{
    /// <summary>
    /// A list of drive items (a drive's folder, history, favorites, search results) with its tool bar, path and
    /// information panel; bound to a DetailBaseViewModel
    /// </summary>
    public partial class CloudDetailControl : UserControl
    {
        public CloudDetailControl()
        {
            InitializeComponent();
            // The content stays unbound until Loaded, so a view model never drives a page that is
            // not shown.
            rootGrid.DataContext = null;
        }

        /// <summary>
        /// Binds the page while it is shown: a list's view model is cached and shown again in a new page, and the
        /// controls it holds (no-data view, information) can sit in one page at a time
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // An element can have only one logical parent. Adding a control that an earlier page
            // still holds would throw, so it is freed before binding.
            Detach(ViewModel?.NoDataView);
            Detach(ViewModel?.InformationVM?.DetailControlData as FrameworkElement);
            rootGrid.DataContext = DataContext;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unbinding keeps a cached view model from updating a page that has left the tree.
            rootGrid.DataContext = null;
        }

        /// <summary>
        /// Takes a control out of the page that holds it, so that another page can show it
        /// </summary>
        internal static void Detach(FrameworkElement element)
        {
            // Only ContentControl hosts are cleared. A null element or another kind of parent is
            // left unchanged.
            ContentControl host = element?.Parent as ContentControl;
            if (host != null)
            {
                host.Content = null;
            }
        }

        private DetailBaseViewModel ViewModel
        {
            get { return DataContext as DetailBaseViewModel; }
        }

        /// <summary>
        /// Shows or hides the searching ring over the list
        /// </summary>
        public void AnimationSearchOperation(bool isSearching)
        {
            searchRing.IsActive = isSearching;
            searchRing.Visibility = isSearching ? Visibility.Visible : Visibility.Collapsed;
        }

        private void checkedAll_Click(object sender, RoutedEventArgs e)
        {
            CheckAll(ViewModel, sender);
        }

        /// <summary>
        /// Checks or unchecks every item of the list as the select-all check box says
        /// </summary>
        internal static void CheckAll(DetailBaseViewModel viewModel, object checkBox)
        {
            // An indeterminate (null) check box changes nothing.
            bool? isChecked = (checkBox as CheckBox)?.IsChecked;
            if (viewModel != null && isChecked != null)
            {
                viewModel.SetParentCheckedStatus(isChecked.Value);
            }
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DetailBaseViewModel viewModel = ViewModel;
            if (viewModel == null)
            {
                return;
            }
            viewModel.UpdateSelectAllState();
            // The selected item is also the one the information panel shows.
            viewModel.SelectedFileNode = listView.SelectedItem as CloudDetailEntityModel;
            viewModel.DetailFileInfoNode = viewModel.SelectedFileNode;
            viewModel.ShowDetailInfo(viewModel, true);
        }

        /// <summary>
        /// Opens a folder, previews a file
        /// </summary>
        private void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CloudDetailEntityModel item = (e.OriginalSource as FrameworkElement)?.DataContext as CloudDetailEntityModel;
            // Only a left double-click on an item counts. A click on empty space has no item as
            // its data.
            if (item == null || ViewModel == null || e.ChangedButton != MouseButton.Left)
            {
                return;
            }
            if (item.IsFolder)
            {
                ViewModel.GetNodeChildrenData(item);
            }
            else
            {
                ViewModel.PreviewCommand(item);
            }
        }

        /// <summary>
        /// The right-click menu of an item
        /// </summary>
        private void listView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowItemMenu(ViewModel, e);
        }

        /// <summary>
        /// Selects the right-clicked item of the list and opens the list's item menu
        /// </summary>
        internal static void ShowItemMenu(DetailBaseViewModel viewModel, MouseButtonEventArgs e)
        {
            CloudDetailEntityModel item = (e.OriginalSource as FrameworkElement)?.DataContext as CloudDetailEntityModel;
            // If there are no menu entries, no menu opens and the selection stays as it was.
            if (item == null || viewModel == null || viewModel.FileMenuList.Count == 0)
            {
                return;
            }
            // The item is selected first, so the menu commands act on the item that was clicked.
            viewModel.SelectedFileNode = item;
            OpenMenu(viewModel.FileMenuList);
        }

        /// <summary>
        /// Opens a context menu with one entry per button
        /// </summary>
        internal static void OpenMenu(IEnumerable<ToolButtonModel> buttons)
        {
            ContextMenu menu = new ContextMenu();
            foreach (ToolButtonModel button in buttons)
            {
                // SingleClickCommand is used if present; otherwise ClickCommand.
                menu.Items.Add(new MenuItem { Header = button.MenuName, Command = button.SingleClickCommand ?? button.ClickCommand });
            }
            // The menu is not attached to any control and is opened directly.
            menu.IsOpen = true;
        }

        private void RenameBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox box = sender as TextBox;
            // Focusing the box and selecting all lets typing replace the whole name at once.
            if (box.IsVisible)
            {
                box.Focus();
                box.SelectAll();
            }
        }

        private void RenameBox_LostFocus(object sender, RoutedEventArgs e)
        {
            CloudDetailEntityModel item = (sender as FrameworkElement)?.DataContext as CloudDetailEntityModel;
            // The rename runs only while the box is still in edit state, so losing focus after
            // editing has ended does not rename again.
            if (item != null && item.IsModifyName == Visibility.Visible && item.CommandRename != null)
            {
                item.CommandRename.Execute(null);
            }
        }

        private void CloseInformation_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                // A null InformationVM closes the information panel.
                ViewModel.InformationVM = null;
            }
        }

        private void CopyCommand(object sender, ExecutedRoutedEventArgs e)
        {
            KeepCopyItems(HotKeyEnum.Copy);
        }

        private void CutCommand(object sender, ExecutedRoutedEventArgs e)
        {
            KeepCopyItems(HotKeyEnum.Cut);
        }

        private void PasteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Paste runs the tool bar's Past button. If the list has no such button, nothing
            // happens.
            ViewModel?.ToolButtonList.FirstOrDefault(b => b.ButtonType == ToolButtonEnum.Past)?.ClickCommand?.Execute(null);
        }

        private void KeepCopyItems(HotKeyEnum operate)
        {
            // Only a drive folder's list can be a copy source; other lists ignore Copy and Cut.
            if (ViewModel is CloudDetailControlViewModel)
            {
                // The mode, the items and the source list are saved together, since paste needs
                // all three.
                ProgramCaches.getInstence().HotkeyOperate = operate;
                ViewModel.copyPastItems = ViewModel.GetSelectItems();
                ProgramCaches.getInstence().CopySourceDetailBaseVM = ViewModel;
            }
        }

        /// <summary>
        /// Uploads files dropped on a drive's list into the open folder
        /// </summary>
        private void UserControl_Drop(object sender, DragEventArgs e)
        {
            // A drag that carries no files gives null and is ignored.
            string[] paths = e.Data.GetData(DataFormats.FileDrop) as string[];
            DetailBaseViewModel viewModel = ViewModel;
            // Only a drive's folder list and an iCloud drive's list accept dropped files.
            if (paths != null && (viewModel is CloudDetailControlViewModel || viewModel is iCLoudDriveDetailViewModel))
            {
                // The paths and the drop flag must be set before UploadFile, which is called to
                // act on the drop.
                viewModel.DropFilePathes = paths;
                viewModel.IsDropImport = true;
                viewModel.UploadFile(true);
            }
        }
    }
}
