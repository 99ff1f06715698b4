using System.Windows;
using System.Windows.Controls;
using CloudModernUI.Windows.Controls;

namespace AnyTrans_for_Cloud.LoadingWinControl
{
    /// <summary>
    /// Spinning ring with a message under it, shown while a page loads
    /// </summary>
    public class LoadingControl : UserControl
    {
        private readonly ModernProgressRing _ring = new ModernProgressRing();
        /// <summary>
        /// The top margin of 12 keeps the text apart from the ring. Wrapping keeps long messages
        /// inside the control's width.
        /// </summary>
        private readonly TextBlock _message = new TextBlock { Margin = new Thickness(0, 12, 0, 0), TextWrapping = TextWrapping.Wrap, HorizontalAlignment = HorizontalAlignment.Center };

        public LoadingControl()
        {
            StackPanel panel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            panel.Children.Add(_ring);
            panel.Children.Add(_message);
            Content = panel;
        }

        /// <summary>
        /// Shows the message under the ring
        /// </summary>
        public void SetMessageToView(string message)
        {
            _message.Text = message;
        }

        /// <summary>
        /// Stops and hides the ring
        /// </summary>
        public void StopLoadingAnimation()
        {
            // Only the ring's IsActive is turned off; the message text set earlier is left as it
            // is.
            _ring.IsActive = false;
        }
    }
}
