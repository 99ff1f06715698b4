/*
 * Numbers each toolbar action explicitly, from UnKnown at 0 to OpenLink at 26, so reordering
 * members changes no value; a new member needs its own unused number, such as 27.
 */
namespace AnyTrans_for_Cloud.Enumeration
{
    public enum ToolButtonEnum
    {
        UnKnown = 0,
        Copy = 1,
        Past = 2,
        Cut = 3,
        Delete = 4,
        Download = 5,
        Upload = 6,
        UploadFile = 7,
        UploadFolder=8,
        ShowInfo=9,
        Move =10,
        Refresh = 11,
        Rename=12,
        CreateFolder = 13,
        Share=14,
        Sort = 15,
        Sync=16,
        Collect=17,
        UnCollect=18,
        UnCollectFavoriteShare=19,
        More=20,
        MoreTile=21,
        Preview=22,
        Cancel=23,
        ModifyShare=24,
        CopyLink=25,
        OpenLink=26,
    }
}
