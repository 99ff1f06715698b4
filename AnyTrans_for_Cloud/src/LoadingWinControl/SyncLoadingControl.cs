using System.Windows.Controls;
using CloudModernUI.Windows.Controls;

namespace AnyTrans_for_Cloud.LoadingWinControl
{
    /// <summary>
    /// Spinning ring shown while the account home page loads the sync tasks
    /// </summary>
    public class SyncLoadingControl : UserControl
    {
        /// <summary>
        /// Starts inactive, so nothing spins until StartLoading is called.
        /// </summary>
        private readonly ModernProgressRing _ring = new ModernProgressRing { IsActive = false };

        public SyncLoadingControl()
        {
            Content = _ring;
        }

        public void StartLoading()
        {
            _ring.IsActive = true;
        }

        public void StopLoading()
        {
            _ring.IsActive = false;
        }
    }
}
