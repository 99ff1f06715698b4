using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.LoginView;
using CloudModernUI.Windows.Controls;

namespace AnyTrans_for_Cloud
{
    /// <summary>
    /// The main window: the sign-in view first, then, grown to the main size, the main page
    /// </summary>
    public partial class MainWindow : ModernWindow
    {
        public delegate void WindowAnimationCompleteHandler();

        /// <summary>
        /// Raised when the size animation ends
        /// </summary>
        public event WindowAnimationCompleteHandler WindowAnimationCompleteEvent;

        public SigninView _signinView;

        public MainWindow()
        {
            InitializeComponent();
            // The handler is attached to the shared RadioNotification instance and is not detached
            // here.
            RadioNotification.GetInstence().FontUpdatedEvent += MainWindow_FontUpdatedEvent;
        }

        /// <summary>
        /// Takes the font chosen in the settings, for the window and the page it shows (which sets its own)
        /// </summary>
        private void MainWindow_FontUpdatedEvent(FontFamily font)
        {
            FontFamily = font;
            // The page in ControlContent sets its own FontFamily, so the window's font does not
            // reach it through inheritance. It is set on the page as well.
            if (ControlContent is Control page)
            {
                page.FontFamily = font;
            }
        }

        /// <summary>
        /// Keeps the sign-in view shown last (the one that lists the remembered accounts)
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only SigninView content is kept. Other content leaves _signinView pointing at the
            // last sign-in view shown.
            if (e.Property == ControlContentProperty && e.NewValue is SigninView)
            {
                _signinView = (SigninView)e.NewValue;
            }
        }

        /// <summary>
        /// Animates the window to that size; isCenter centers it on the screen
        /// </summary>
        public void MainWindowAnimation(double width, double height, bool isCenter)
        {
            // The minimum is lowered when the target is smaller, so the animation can reach it; it
            // is never raised here.
            MinWidth = Math.Min(MinWidth, width);
            MinHeight = Math.Min(MinHeight, height);
            Duration duration = TimeSpan.FromMilliseconds(300);
            // With FillBehavior.Stop, the size falls back to its base value when the animation
            // ends. Completed therefore sets Width and Height itself. Both animations share one
            // duration, so only the height animation's end is watched.
            DoubleAnimation widthAnimation = new DoubleAnimation(ActualWidth, width, duration) { FillBehavior = FillBehavior.Stop };
            DoubleAnimation heightAnimation = new DoubleAnimation(ActualHeight, height, duration) { FillBehavior = FillBehavior.Stop };
            heightAnimation.Completed += (s, e) =>
            {
                Width = width;
                Height = height;
                if (isCenter)
                {
                    // Centred in the work area. For example, a work area 1920 wide at Left 0 and a
                    // width of 1000 give Left = 460.
                    Left = SystemParameters.WorkArea.Left + (SystemParameters.WorkArea.Width - width) / 2;
                    Top = SystemParameters.WorkArea.Top + (SystemParameters.WorkArea.Height - height) / 2;
                }
                WindowAnimationCompleteEvent?.Invoke();
            };
            BeginAnimation(WidthProperty, widthAnimation);
            BeginAnimation(HeightProperty, heightAnimation);
        }

        /// <summary>
        /// Shakes the window when the sign-in fails
        /// </summary>
        public void WindowShake()
        {
            DoubleAnimationUsingKeyFrames shake = new DoubleAnimationUsingKeyFrames { FillBehavior = FillBehavior.Stop };
            double left = Left;
            // Six frames alternate +8 and -8 pixels at 50, 100 … 300 ms. A last frame returns to
            // the start at 350 ms, and FillBehavior.Stop leaves Left at its base value.
            for (int i = 0; i < 6; i++)
            {
                shake.KeyFrames.Add(new LinearDoubleKeyFrame(left + (i % 2 == 0 ? 8 : -8), KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(50 * (i + 1)))));
            }
            shake.KeyFrames.Add(new LinearDoubleKeyFrame(left, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(350))));
            BeginAnimation(LeftProperty, shake);
        }
    }
}
