/*
 * Six cloud categories with lowercase names; popular is zero and the default.
 */
namespace AnyTrans_for_Cloud.Model
{
    public enum CloudCategoryEnum
    {
        popular,
        personal,
        application,
        business,
        other,
        mycloud
    }
}
