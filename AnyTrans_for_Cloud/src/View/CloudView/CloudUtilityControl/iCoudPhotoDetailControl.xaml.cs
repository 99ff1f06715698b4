/*
 * Backs a view that lists cloud files and folders in a ListView, keeping the view model's per-item
 * IsSelected flags, its tri-state IsParentChecked header box and its
 * SelectedFileNode/DetailFileInfoNode in step with mouse, keyboard and checkbox input. The
 * DataContext is checked at run time: DetailBaseViewModel handlers cover selection, opening and
 * layout, while copy, cut, drop and upload run only for the CloudDetailControlViewModel subtype.
 * The isFromShortcutkey flag is shared between select-all and the per-item handlers so a bulk
 * select does not redo per-item work. Copy and cut only record state in the ProgramCaches
 * singleton. A LoadingOverlay is created and torn down on the UI dispatcher, and unloading the
 * control removes it.
 */
using AnyTrans_for_Cloud.AttachBehavior;
using SelectionHelper = AnyTrans_for_Cloud.AttachBehavior.SelectionHelper;
using AnyTrans_for_Cloud.Controls;
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.Interface;
using AnyTrans_for_Cloud.LoadingWinControl;
using AnyTrans_for_Cloud.Logs;
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.CloudView.CloudUtilityControl;
using AnyTrans_for_Cloud.View.CloudView.OfflineFilesControl;
using AnyTrans_for_Cloud.VirutalPanel;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;
using CloudBase;
using CloudBase.PublicFunction;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace AnyTrans_for_Cloud.View.CloudView.CloudUtilityControl
{
    public partial class iCoudPhotoDetailControl : UserControl
    {
        /// <summary>
        /// Base tile width in pixels; GridViewPanel_SizeChanged fits as many whole tiles of this
        /// width as the panel holds and spreads the leftover space across them.
        /// </summary>
        private double defaultWidth = 180;
        private double defaultHeight = 180;
        /// <summary>
        /// True only while SelectAllCommand sets every item; listviewGrid_SelectionChanged and
        /// CheckBox_Checked check it to skip per-item refresh work during that loop.
        /// </summary>
        private bool isFromShortcutkey = false;
        /// <summary>
        /// Set by a Ctrl key press and cleared by its release or by any other key except A; while
        /// it is true, listviewGrid_PreviewKeyDown marks A as handled.
        /// </summary>
        private bool isShiftDown = false;
        /// <summary>
        /// Current overlay, or null when none runs; VisibleLoadingView and CollapsedLoadingView are
        /// its only writers, both on the UI dispatcher.
        /// </summary>
        LoadingOverlay loadingOverlay;

        public iCoudPhotoDetailControl()
        {
            this.InitializeComponent();
            SetControl();
        }
        private void SetControl()
        {
            ((INotifyCollectionChanged)listviewGrid.Items).CollectionChanged += (sender, e) =>
            {
                // Runs only once the view model reports loading finished, so the empty-state
                // border is not toggled while items are still arriving.
                if (this.DataContext is AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel.DetailBaseViewModel && (((AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel.DetailBaseViewModel)this.DataContext).isLoadingData == false))
                {
                    ItemCollection coll = sender as ItemCollection;

                    if (coll != null)
                    {
                        // An empty list shows NoDataBorder; any item hides it.
                        if (coll.Count > 0)
                        {
                            NoDataBorder.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            NoDataBorder.Visibility = Visibility.Visible;
                        }
                    }
                    // remove
                    if (e.Action == NotifyCollectionChangedAction.Remove)
                    {
                        /// items count change refresh listitem position
                        /// bug:showing old position
                        SetListViewTop();
                    }
                }

            };
        }
        #region event


        /// <summary>
        /// After a resize the inner ScrollViewer is found through the ListView's automation scroll
        /// pattern and told to scroll to its own current offset, so the list keeps its position at
        /// the new width.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var width = e.NewSize.Width;
            var height = e.NewSize.Height;
            mainGrid.Width = width;

            listviewGrid.Width = width;
            var lvAutomationPeer = new ListViewAutomationPeer(listviewGrid);
            var svAutomationPeer = lvAutomationPeer.GetPattern(PatternInterface.Scroll) as ScrollViewerAutomationPeer;
            if (svAutomationPeer != null)
            {
                ScrollViewer sv = svAutomationPeer.Owner as ScrollViewer;
                if (sv != null)
                {
                    sv.ScrollToVerticalOffset(sv.VerticalOffset);
                }
            }
        }

        /// <summary>
        /// Acts only when the click lands on a bare Grid (background, not an item); it clears
        /// SelectedFileNode and every item's IsSelected, and sets IsParentChecked to false only
        /// when the list has items.
        /// </summary>
        private void mainGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource != null && e.OriginalSource is Grid)
            {
                if (this.DataContext is DetailBaseViewModel)
                {
                    DetailBaseViewModel baseView = this.DataContext as DetailBaseViewModel;
                    baseView.SelectedFileNode = null;
                    if (baseView.CloudCurrentDetailList != null)
                    {
                        if (baseView.CloudCurrentDetailList.Count > 0)
                        {
                            foreach (var child in baseView.CloudCurrentDetailList)
                            {
                                child.IsSelected = false;
                            }
                            baseView.IsParentChecked = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// On load the main cloud view, when present, has its search control's check state reset.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            MainCloudControl mainCloudControl = ProgramCaches.getInstence().MainCloudView;
            if (mainCloudControl != null)
                mainCloudControl.MainTopControl.SearchControl.ResetCloudCheckState();
        }
        private void DetailsControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var width = e.NewSize.Width;
            var height = e.NewSize.Height;
            this.listviewGrid.Width = width;
            this.listviewGrid.Height = height;
        }
        /// <summary>
        /// Stops any running loading overlay so it does not outlive the control.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.CollapsedLoadingView();
        }
        /// <summary>
        /// 鼠标右键复制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.DataContext is CloudDetailControlViewModel)
            {
                CloudDetailControlViewModel detailVM = (CloudDetailControlViewModel)this.DataContext;
                ProgramCaches.getInstence().HotkeyOperate = HotKeyEnum.Copy;
                detailVM.copyPastItems = detailVM.GetSelectItems();
                ProgramCaches.getInstence().CopySourceDetailBaseVM = detailVM;
      
            }
        }

        /// <summary>
        /// Same as CopyCommand but records HotKeyEnum.Cut; the selected items and source view model
        /// are stored the same way.
        /// </summary>
        private void CutCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.DataContext is CloudDetailControlViewModel)
            {
                CloudDetailControlViewModel detailVM = (CloudDetailControlViewModel)this.DataContext;
                ProgramCaches.getInstence().HotkeyOperate = HotKeyEnum.Cut;
                detailVM.copyPastItems = detailVM.GetSelectItems();
                ProgramCaches.getInstence().CopySourceDetailBaseVM = detailVM;
            }
        }

        /// <summary>
        /// CanExecute starts false in WPF and is only raised here, so the command stays disabled
        /// for any DataContext that is not a DetailBaseViewModel.
        /// </summary>
        private void CopyCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.DataContext is DetailBaseViewModel)
                e.CanExecute = true;
        }
        /// <summary>
        /// Finds the target item from the sender: a CheckBox gives its bound item, a ListView its
        /// SelectedItem; any other sender leaves it null and nothing happens. Items with an empty
        /// FileId are skipped; folders load their children, files go to preview. The event args are
        /// never read, which is why the double-click handler can pass null.
        /// </summary>
        private void OpenCommand(object sender, ExecutedRoutedEventArgs e)
        {
            CloudDetailEntityModel fileEntity = null;
            if (sender is CheckBox)
            {
                fileEntity = ((CheckBox)sender).DataContext as CloudDetailEntityModel;
            }
            else if (sender is ListView)
            {
                fileEntity = ((ListView)sender).SelectedItem as CloudDetailEntityModel;
            }
            if (fileEntity != null)
            {
                if (!string.IsNullOrEmpty(fileEntity.FileId) && this.DataContext is DetailBaseViewModel viewModel)
                {
                    if (fileEntity.IsFolder)
                    {
                        viewModel.GetNodeChildrenData(fileEntity);
                    }
                    else
                    {
                        viewModel.PreviewCommand(fileEntity);
                    }
                }
            }

        }
        private void EnterCommand(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Sets every item's IsSelected and then the header to true; isFromShortcutkey is raised
        /// around the loop so selection and check handlers that fire meanwhile skip their per-item
        /// refresh. Handled is left false so the routed event keeps travelling.
        /// </summary>
        private void SelectAllCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is ListView)
            {
                if (this.DataContext is DetailBaseViewModel)
                {
                    DetailBaseViewModel baseView = (DetailBaseViewModel)this.DataContext;
                    if (baseView.CloudCurrentDetailList != null)
                    {
                        this.isFromShortcutkey = true;
                        foreach (var child in baseView.CloudCurrentDetailList)
                        {
                            child.IsSelected = true;

                        }
                        baseView.IsParentChecked = true;
                        this.isFromShortcutkey = false;
                    }
                }
            }
            if (e != null)
                e.Handled = false;

        }
        /// <summary>
        /// 添加更多菜单
        /// </summary>
        private void CreateMoreMenuItem()
        {
            // Builds a new ContextMenu on each call from the view model's FileMenuList, one
            // MenuItem per entry wired to its ClickCommand, and opens it at once.
            if (this.DataContext is DetailBaseViewModel viewModel)
            {
                ContextMenu FolderContexMenu = new ContextMenu();
                foreach (ToolButtonModel Item in viewModel.FileMenuList)
                {
                    MenuItem menuItem = new MenuItem { Header = Item.MenuName };
                    menuItem.DataContext = Item as ToolButtonModel;
                    menuItem.Command = Item.ClickCommand;
                    FolderContexMenu.Items.Add(menuItem);
                }
                FolderContexMenu.IsOpen = true;
            }
        }
        //文件拖拽
        private void FileSystem_fileDroped(object sender, DragEventArgs e)
        {
            // Only file-system drops are handled; anything else falls through unchanged.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Data.GetData(System.Windows.DataFormats.FileDrop);
                //获取拖拽文件的路径
                var path = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
                if (path != null)
                {
                    // A single dropped file that sits directly in the temp folder and whose name
                    // starts with the given prefix is ignored. GetDirectoryName is applied to the
                    // temp path as well because GetTempPath ends with a separator: for example
                    // "C:\Temp\" gives "C:\Temp", which matches the directory of "C:\Temp\file".
                    if (path.Length == 1)
                    {
                        String temp = System.IO.Path.GetTempPath();
                        if (System.IO.Path.GetDirectoryName(path[0]) == System.IO.Path.GetDirectoryName(temp) &&
                            ToolHelper.FileNameTools.FileNameTool.GetPathInFileName(path[0]).StartsWith("__ATCDragNDrop__Temp__"))
                            return;
                    }

                    // Drop paths are handed to the view model with IsDropImport set before
                    // UploadFile(true), so the upload reads the dropped paths.
                    if (this.DataContext is CloudDetailControlViewModel)
                    {
                        CloudDetailControlViewModel cloudDetaiVM = (CloudDetailControlViewModel)this.DataContext;
                        cloudDetaiVM.DropFilePathes = path;
                        cloudDetaiVM.IsDropImport = true;
                        cloudDetaiVM.UploadFile(true);
                    }
                }
            }
        }
        private void fileBorder_Drop(object sender, DragEventArgs e)
        {

        }
        private void FileSystemGridView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (this.DataContext is DetailBaseViewModel)
            {
                DetailBaseViewModel viewmodel = (DetailBaseViewModel)this.DataContext;
                if (viewmodel.CloudCurrentDetailList != null)
                {
                }
            }
            ListView listView = sender as ListView;
            List<CloudDetailEntityModel> list = null;
            VirtualWrapPanel panel = UITools.FindVisualChild<VirtualWrapPanel>(listView);
            if (panel != null)
            {
                list = new List<CloudDetailEntityModel>();
                for (int i = 0; i < panel.Children.Count; i++)
                {
                    var tt = (panel.Children[i] as ListViewItem).DataContext as CloudDetailEntityModel;
                    list.Add(tt);
                }
            }

        }
        /// <summary>
        /// Only the left button opens; the header check is cleared first, then the item is opened
        /// from the ListView's SelectedItem.
        /// </summary>
        private void listviewTile_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (this.DataContext is DetailBaseViewModel)
                {
                    DetailBaseViewModel baseModel = ((this.DataContext as DetailBaseViewModel));
                    baseModel.IsParentChecked = false;

                }
                OpenCommand(sender, null);

            }
        }
        /// <summary>
        /// Reaches the ListView's inner ScrollViewer through its automation scroll pattern and
        /// jumps to offset 0; SetControl calls this after an item is removed.
        /// </summary>
        public void SetListViewTop()
        {
            var lvAutomationPeer = new ListViewAutomationPeer(listviewGrid);
            var svAutomationPeer = lvAutomationPeer.GetPattern(PatternInterface.Scroll) as ScrollViewerAutomationPeer;
            if (svAutomationPeer != null)
            {
                ScrollViewer sv = svAutomationPeer.Owner as ScrollViewer;
                if (sv != null)
                {
                    sv.ScrollToVerticalOffset(0);
                }
            }
        }
        /// <summary>
        /// Same ScrollViewer lookup as SetListViewTop, but scrolls to the last item.
        /// </summary>
        public void SetListViewEnd()
        {
            var lvAutomationPeer = new ListViewAutomationPeer(listviewGrid);
            var svAutomationPeer = lvAutomationPeer.GetPattern(PatternInterface.Scroll) as ScrollViewerAutomationPeer;
            if (svAutomationPeer != null)
            {
                ScrollViewer sv = svAutomationPeer.Owner as ScrollViewer;
                if (sv != null)
                {
                    sv.ScrollToEnd();
                }
            }
        }

        /// <summary>
        /// The select-all state is recomputed unless a shortcut select-all is running. When nothing
        /// is left selected, both the selected and detail nodes are cleared and ShowDetailInfo runs
        /// so the detail pane reflects an empty selection.
        /// </summary>
        private void listviewGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext is DetailBaseViewModel)
            {
                DetailBaseViewModel viewmodel = (DetailBaseViewModel)this.DataContext;
                if (!isFromShortcutkey)
                    viewmodel.UpdateSelectAllState();
                if ((this.listviewGrid.SelectedItems != null ? this.listviewGrid.SelectedItems.Count : 0) == 0)
                {
                    viewmodel.SelectedFileNode = null;
                    viewmodel.DetailFileInfoNode = null;
                    viewmodel.ShowDetailInfo(this.DataContext, true);
                }
            }
        }
        /// <summary>
        /// The clicked FontButtonControl's bound item is the folder to open, and its children are
        /// loaded into the view.
        /// </summary>
        private void Folder_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is CloudDetailControlViewModel)
            {
                CloudDetailControlViewModel viewModel = (CloudDetailControlViewModel)this.DataContext;
                CloudDetailEntityModel folderNode = null;
                folderNode = (sender as FontButtonControl).DataContext as CloudDetailEntityModel;
                viewModel.GetNodeChildrenData(folderNode);
            }

        }
        /// <summary>
        /// A right click on an item's CheckBox first makes that item the SelectedFileNode, so the
        /// menu commands built next act on it.
        /// </summary>
        private void MenuRightButton_Click(object sender, MouseButtonEventArgs e)
        {
            //右键菜单
            var fileNode = (sender as CheckBox)?.DataContext as CloudDetailEntityModel;
            if (fileNode != null)
            {
                if (this.DataContext is DetailBaseViewModel)
                {
                    ((DetailBaseViewModel)this.DataContext).SelectedFileNode = fileNode;
                }
                this.CreateMoreMenuItem();
            }
        }
        /// <summary>
        /// Only an Upload-type tool button does anything here; it starts a file upload.
        /// </summary>
        private void PathButtonControl_Click(object sender, RoutedEventArgs e)
        {
            ToolButtonModel btnModel = (sender as Button).DataContext as ToolButtonModel;
            if (btnModel != null)
            {
                if (btnModel.ButtonType == ToolButtonEnum.Upload)
                {
                    this.UploadOperation(0);
                }
            }
        }
        /// <summary>
        /// Forwards the requested display mode string to the view model unchanged.
        /// </summary>
        private void SetSwitchToolBtnImg(string showModel)
        {
            if (this.DataContext is DetailBaseViewModel)
            {
                DetailBaseViewModel viewModel = (DetailBaseViewModel)this.DataContext;
                viewModel.ChangeViewType(showModel);
            }
        }
        /// <summary>
        /// Per the existing comment 0 means files and 1 folders; only 0 starts an upload
        /// (UploadFile(true)), and any other value does nothing.
        /// </summary>
        public void UploadOperation(int uploadType)
        {
            //0 文件 1文件夹
            if (this.DataContext is CloudDetailControlViewModel)
            {
                CloudDetailControlViewModel viewmodel = this.DataContext as CloudDetailControlViewModel;
                if (uploadType == 0)
                {
                    viewmodel.UploadFile(true);
                }
            }
        }
        /// <summary>
        /// 设置修改图片文件名称时图片不显示问题
        /// </summary>
        public void SetListViewSelection()
        {
            // Sets EnableSelection to false and then true in one call, so it ends as true and the
            // attached property raises a false-to-true change again.
            SelectionHelper.SelectionHelper.SetEnableSelection(listviewGrid, false);
            SelectionHelper.SelectionHelper.SetEnableSelection(listviewGrid, true);
        }

        /// <summary>
        /// Recomputes the tri-state header from a count of selected items: none gives false, all
        /// give true, anything else gives null. Example: 5 items with 2 selected gives count 2,
        /// which is neither 0 nor 5, so IsParentChecked becomes null; it is written only when it is
        /// not already null.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is DetailBaseViewModel)
            {
                DetailBaseViewModel viewmodel = (DetailBaseViewModel)this.DataContext;
                int count = 0;
                for (int i = 0; i < viewmodel.CloudCurrentDetailList.Count; i++)
                {
                    if (viewmodel.CloudCurrentDetailList[i].IsSelected)
                        count++;
                }
                if (count == 0)
                {
                    viewmodel.IsParentChecked = false;
                }
                else
                {
                    if (viewmodel.CloudCurrentDetailList.Count == count)
                        viewmodel.IsParentChecked = true;
                    else
                    {
                        if (viewmodel.IsParentChecked != null)
                            viewmodel.IsParentChecked = null;
                    }
                }

            }
        }

        /// <summary>
        /// An indeterminate (null) header box is ignored; true or false is pushed to every item
        /// through SetParentCheckedStatus.
        /// </summary>
        private void checkedAll_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (this.DataContext is DetailBaseViewModel)
            {
                DetailBaseViewModel detailBaseVM = (DetailBaseViewModel)this.DataContext;
                if (checkBox.IsChecked != null)
                {
                    detailBaseVM.SetParentCheckedStatus((bool)checkBox.IsChecked);
                }
            }
        }

        /// <summary>
        /// Clicking the list title moves the header checkbox to the indeterminate state whenever it
        /// is not already there.
        /// </summary>
        private void listviewTitle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext is DetailBaseViewModel)
            {
                DetailBaseViewModel viewmodel = (DetailBaseViewModel)this.DataContext;
                if (viewmodel.IsParentChecked != null)
                    viewmodel.IsParentChecked = null;
            }
        }

        /// <summary>
        /// Attaches the placement callback when the tooltip loads; ToolTip_Closed removes the same
        /// handler, and the two must stay paired or the callback would be added again on the next
        /// load.
        /// </summary>
        private void ToolTip_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as ToolTip).CustomPopupPlacementCallback += PlacementCallBack;
        }
        /// <summary>
        /// Places the tooltip just below the target. When the culture domain name contains "ar" it
        /// is right-aligned, otherwise centred. Example: a target 100 wide and a popup 60 wide give
        /// x = 40 in the first case and x = 20 in the second, with y = target height in both.
        /// </summary>
        CustomPopupPlacement[] PlacementCallBack(Size popupSize, Size targetSize, Point offset)
        {
            CustomPopupPlacement[] ttplaces = new CustomPopupPlacement[1];
            if (LanguageResManager.GetCultureDomainName().Contains("ar"))
            {
                ttplaces[0] = (new CustomPopupPlacement(
                        new Point(targetSize.Width - popupSize.Width, targetSize.Height), PopupPrimaryAxis.None));
            }
            else
            {
                ttplaces[0] = (new CustomPopupPlacement(
                   new Point((targetSize.Width - popupSize.Width) / 2, targetSize.Height), PopupPrimaryAxis.None));
            }
            return ttplaces;
        }
        private void PathButtonControl_Loaded(object sender, RoutedEventArgs e)
        {
            object t = (sender as PathButtonControl).ToolTip;
        }

        private void ToolTip_Closed(object sender, RoutedEventArgs e)
        {
            (sender as ToolTip).CustomPopupPlacementCallback -= PlacementCallBack;
        }

        /// <summary>
        /// The checked item becomes both the detail node and the selected node. Any previously
        /// selected node first has its rename box collapsed, which must happen before
        /// SelectedFileNode is replaced. The detail pane is refreshed only outside a shortcut
        /// select-all.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is DetailBaseViewModel)
            {
                DetailBaseViewModel viewmodel = (DetailBaseViewModel)this.DataContext;
                viewmodel.DetailFileInfoNode = (sender as CheckBox)?.DataContext as CloudDetailEntityModel;
                if (viewmodel.SelectedFileNode != null)
                    viewmodel.SelectedFileNode.IsModifyName = Visibility.Collapsed;
                viewmodel.SelectedFileNode = viewmodel.DetailFileInfoNode;
                if (!this.isFromShortcutkey)
                    viewmodel.ShowDetailInfo(this.DataContext, true);
            }
        }

        /// <summary>
        /// Ctrl press sets isShiftDown and returns early; an A press while it is set is marked
        /// handled so the ListView does not process it; any other key clears the flag.
        /// </summary>
        private void listviewGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                this.isShiftDown = true;
                return;
            }
            if (e.Key == Key.A)
            {
                if (this.isShiftDown)
                {
                    e.Handled = true;
                }
            }
            else
            {
                this.isShiftDown = false;
            }
        }

        /// <summary>
        /// Releasing either Ctrl key clears the flag set in PreviewKeyDown.
        /// </summary>
        private void listviewGrid_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                this.isShiftDown = false;
            }
        }

        /// <summary>
        /// Tile width is the default plus an equal share of the leftover width, rounded down.
        /// Example: width 500 gives num = 2 whole tiles of 180, leftover 500 - 360 = 140, so
        /// ItemWidth = floor(180 + 70) = 250.
        /// </summary>
        private void GridViewPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            VirtualWrapPanel virtualWrapPanel = sender as VirtualWrapPanel;
            if (virtualWrapPanel != null)
            {
                double width = e.NewSize.Width;
                double height = e.NewSize.Height;
                int num = (int)(width / this.defaultWidth);
                virtualWrapPanel.ItemWidth = Math.Floor(this.defaultWidth + (width - num * this.defaultWidth) / num);
            }
        }
        //加载界面
        public void VisibleLoadingView()
        {
            if (Application.Current != null)
            {
                // Dispatcher.Invoke runs synchronously on the UI thread. Any existing overlay is
                // stopped first so at most one LoadingOverlay is alive before a new one is made;
                // with no Application.Current nothing happens.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    CollapsedLoadingView();
                    this.LoadingControl.Visibility = Visibility.Visible;
                    loadingOverlay = new LoadingOverlay(LoadingControl, loadingBorder);
                }));
            }
        }
        public void CollapsedLoadingView()
        {
            if (Application.Current != null)
            {
                // Hides the loading control and stops and drops the overlay if one exists; with no
                // overlay it only hides the control, so repeated calls do no harm.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    LoadingControl.Visibility = Visibility.Collapsed;
                    if (loadingOverlay != null)
                    {
                        loadingOverlay.StopLoadingOverlay();
                        loadingOverlay = null;
                    }
                }));
            }
        }
    #endregion
    }
}
