using System.Windows.Controls;

namespace AnyTrans_for_Cloud.View.CustomControl
{
    /// <summary>
    /// Tip that flies in at the top of a page; shows a FlyOutTipsModel (its DataContext)
    /// </summary>
    public partial class FlyOutControl : UserControl
    {
        /// <summary>
        /// No code of its own; the tip is shown through XAML bindings.
        /// </summary>
        public FlyOutControl()
        {
            InitializeComponent();
        }
    }
}
