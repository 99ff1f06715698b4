/*
 * Names three icon sizes, whose implicit values run from zero to two.
 */
namespace AnyTrans_for_Cloud.Enumeration
{
    public enum CloudIConSize
    {
        size_40, size_68, size_90
    }
}
