/*
 * Tells ordinary share data, which is zero, apart from favorite share data.
 */
namespace AnyTrans_for_Cloud.Model.CloudDetail
{
    public enum ShareDataType
    {
        ShareData,
        FavoriteShareData,
    }
}
