/*
 * None is zero, and Copy, Cut and Past follow as one to three.
 */
namespace AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel
{
    public enum HotKeyEnum
    {
        None,
        Copy,
        Cut,
        Past
    }
}
