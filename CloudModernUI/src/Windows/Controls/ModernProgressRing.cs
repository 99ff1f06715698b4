using System.Windows;
using System.Windows.Controls;

namespace CloudModernUI.Windows.Controls
{
    /// <summary>
    /// Spinning busy indicator; spins while IsActive
    /// </summary>
    public class ModernProgressRing : Control
    {
        /// <summary>
        /// Defaults to true, so a ring placed without setting IsActive spins at once.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            "IsActive", typeof(bool), typeof(ModernProgressRing), new PropertyMetadata(true));

        static ModernProgressRing()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernProgressRing), new FrameworkPropertyMetadata(typeof(ModernProgressRing)));
        }

        /// <summary>
        /// Whether the ring is shown and spinning
        /// </summary>
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }
    }
}
