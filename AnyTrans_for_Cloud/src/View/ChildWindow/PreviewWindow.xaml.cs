/*
 * Separate window that shows a preview of a cloud item. InitPreviewData builds a
 * PreviewMainViewModel from the item and its list, hosts it in a PreviewMainControl as
 * ControlContent, and wires the view model's close command to Close. Closing asks that view model
 * to release its resources and detaches DataContext and content. If InitPreviewData was never
 * called, Closing only clears ControlContent.
 */
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.ChildWindow.PreviewControl;
using AnyTrans_for_Cloud.ViewModel;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel.PreviewViewModel;
using CloudModernUI.Controls;
using CloudModernUI.Windows.Controls;
using CloudObject.Service;
using CloudObject.Service.Local;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace AnyTrans_for_Cloud.View.ChildWindow
{
    /// <summary>
    /// PreviewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PreviewWindow : ModernWindow
    {
        public PreviewWindow()
        {
            InitializeComponent();
            this.TopButtonVisibility = System.Windows.Visibility.Collapsed;
            this.TopButtonMargin = new Thickness(0);
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
        }

        private void ModernWindow_Loaded(object sender, RoutedEventArgs e)
        {

        }

        public void InitPreviewData(CloudDetailEntityModel previewItem, List<CloudDetailEntityModel> previewList)
        {
            var previewModel = new PreviewMainViewModel(previewItem, previewList);
            // The command closes the window, which raises ModernWindow_Closing, so resource
            // release runs there whichever way the window is closed.
            previewModel.ClosePreviewCommand = new RelayCommand(param => OnClosePreviewCommand());

            var control = new PreviewMainControl(this);
            control.DataContext = previewModel;
            this.ControlContent = control;
        }
        private void OnClosePreviewCommand()
        {
            this.Close();
        }
        private void ModernWindow_Closing(object sender, CancelEventArgs e)
        {
            // Only a PreviewMainControl with a PreviewMainViewModel has resources to release; any
            // other content is just dropped below.
            if (this.ControlContent is PreviewMainControl)
            {
                var container = this.ControlContent as PreviewMainControl;
                if (container.DataContext is PreviewMainViewModel)
                {
                    (container.DataContext as PreviewMainViewModel).ReleaseResource();
                }
                // Detaching DataContext and content after ReleaseResource drops this window's
                // references to the preview objects as it closes.
                container.DataContext = null;
                container = null;
            }
            this.ControlContent = null;
        }
    }
}
