/*
 * Day1 to Day7 map to 0 through 6, and Day is 8, which leaves 7 unused.
 */
namespace AnyTrans_for_Cloud.Enumeration
{
    public enum SyncDayEnum
    {
        Day=8,
        Day1=0,
        Day2=1,
        Day3=2,
        Day4=3,
        Day5=4,
        Day6=5,
        Day7=6
    }
}
