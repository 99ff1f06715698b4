/*
 * Six members, from Default at 0 to FileAndFolder at 5, in declaration order.
 */
namespace AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel
{
    public enum ToolBtnShowEnum
    {
        Default,
        File,
        Files,
        Folder,
        Folders,
        FileAndFolder,
    }
}
