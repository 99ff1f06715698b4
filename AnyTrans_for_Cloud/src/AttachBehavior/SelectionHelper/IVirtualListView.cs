/*
 * Declares one operation, UnselectAll, for list views that selection helpers use.
 */
using System.Windows;
using CloudModernUI.ViewModel.BaseViewModel;
using AnyTrans_for_Cloud.VirutalPanel;

namespace AnyTrans_for_Cloud.AttachBehavior.SelectionHelper
{
    public interface IVirtualListView
    {
        void UnselectAll();
    }
}
