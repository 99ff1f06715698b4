using System.Collections.Generic;
using System.Windows.Input;
using AnyTrans_for_Cloud.Model.CloudDetail;

namespace AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel.PreviewViewModel
{
    /// <summary>
    /// The preview window: the item shown, the items it can move through, and its close command
    /// </summary>
    public class PreviewMainViewModel : ViewModelBase
    {
        public PreviewMainViewModel(CloudDetailEntityModel previewItem, List<CloudDetailEntityModel> previewList)
        {
            PreviewItem = previewItem;
            PreviewList = previewList;
        }

        public CloudDetailEntityModel PreviewItem { get; private set; }

        public List<CloudDetailEntityModel> PreviewList { get; private set; }

        /// <summary>
        /// The owner assigns this after construction; it is the only member with a public setter.
        /// </summary>
        public ICommand ClosePreviewCommand { get; set; }

        /// <summary>
        /// Lets go of the items and the command when the window closes
        /// </summary>
        public void ReleaseResource()
        {
            // No change notification is raised here, so bound views are not told the values were
            // cleared.
            PreviewItem = null;
            PreviewList = null;
            ClosePreviewCommand = null;
        }
    }
}
