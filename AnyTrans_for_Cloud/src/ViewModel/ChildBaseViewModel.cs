using System.Windows;

namespace AnyTrans_for_Cloud.ViewModel
{
    /// <summary>
    /// Base of a child window's view model: knows the window that shows it
    /// </summary>
    public class ChildBaseViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by whoever opens the window; null until then.
        /// </summary>
        public Window ChildWindow { get; set; }
    }
}
