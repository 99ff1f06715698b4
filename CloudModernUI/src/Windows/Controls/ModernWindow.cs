using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;

namespace CloudModernUI.Windows.Controls
{
    /// <summary>
    /// Borderless window of the product: shows ControlContent under the top buttons (minimize, maximize, close)
    /// </summary>
    public class ModernWindow : Window
    {
        public static readonly DependencyProperty ControlContentProperty = DependencyProperty.Register(
            "ControlContent", typeof(object), typeof(ModernWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty TopButtonVisibilityProperty = DependencyProperty.Register(
            "TopButtonVisibility", typeof(Visibility), typeof(ModernWindow), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// The default margin is 8 from the top and right, and none from the left or bottom.
        /// </summary>
        public static readonly DependencyProperty TopButtonMarginProperty = DependencyProperty.Register(
            "TopButtonMargin", typeof(Thickness), typeof(ModernWindow), new PropertyMetadata(new Thickness(0, 8, 8, 0)));

        static ModernWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernWindow), new FrameworkPropertyMetadata(typeof(ModernWindow)));
        }

        public ModernWindow()
        {
            // There is no system frame; the WindowChrome below supplies caption dragging and
            // resize edges.
            WindowStyle = WindowStyle.None;
            // The top 40 pixels drag the window and 4-pixel edges resize it; a zero glass frame
            // keeps glass out of the client area.
            WindowChrome.SetWindowChrome(this, new WindowChrome { CaptionHeight = 40, ResizeBorderThickness = new Thickness(4), GlassFrameThickness = new Thickness(0) });
            // System commands need explicit bindings; without them, buttons bound to these
            // commands stay disabled.
            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, (s, e) => SystemCommands.MinimizeWindow(this)));
            // One command toggles the state: a maximized window is restored, otherwise it is
            // maximized.
            CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, (s, e) =>
            {
                if (WindowState == WindowState.Maximized)
                    SystemCommands.RestoreWindow(this);
                else
                    SystemCommands.MaximizeWindow(this);
            }));
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, (s, e) => SystemCommands.CloseWindow(this)));
        }

        /// <summary>
        /// The page the window shows
        /// </summary>
        public object ControlContent
        {
            get { return GetValue(ControlContentProperty); }
            set { SetValue(ControlContentProperty, value); }
        }

        /// <summary>
        /// Visibility of the minimize, maximize and close buttons
        /// </summary>
        public Visibility TopButtonVisibility
        {
            get { return (Visibility)GetValue(TopButtonVisibilityProperty); }
            set { SetValue(TopButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// Margin of the top buttons' panel
        /// </summary>
        public Thickness TopButtonMargin
        {
            get { return (Thickness)GetValue(TopButtonMarginProperty); }
            set { SetValue(TopButtonMarginProperty, value); }
        }
    }
}
