/*
 * Fifteen fly-out kinds, numbered zero to fourteen in declaration order; Other is zero, so an
 * unset value means Other.
 */
namespace AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel
{
    public enum FlyOutEnum
    {
        Other,
        Preview,
        Delete,
        Copy,
        Cut,
        Move,
        Favorite,
        Share,
        Sync,
        Invate,
        Save,
        CopyFailed,
        CancelFavorite,
        Cancel,
        CancelStarredShare
    }
}
