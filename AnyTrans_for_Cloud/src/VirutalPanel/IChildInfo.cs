/*
 * Returns a Rect for the child at an item index, the same shape as SelectionHelper's IChildInfo.
 */
using System.Windows;

namespace AnyTrans_for_Cloud.VirutalPanel
{
    public interface IChildInfo
    {
        Rect GetChildRect(int itemIndex);
    }
}
