/*
 * Shows a loading window over a region of its owner window and keeps it there as the owner moves
 * or the region resizes. Each constructor records the placement target, finds the owner window and
 * subscribes to its movement and to the region's size changes. The overlay is shown once the owner
 * is visible. OnSizeLocationChanged then centres it in the region in screen pixels. The spinner
 * rotation starts on load, and a close is cancelled unless it comes through StopLoadingOverlay.
 */
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View;
using AnyTrans_for_Cloud.View.CloudView;
using ToolHelper.SysLog;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace AnyTrans_for_Cloud.LoadingWinControl
{
    /// <summary>
    /// LoadingOverlay.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingOverlay : Window
    {
        /// <summary>
        /// Element whose size sets the overlay's window size. It must have a presentation source
        /// before the overlay can be moved.
        /// </summary>
        private FrameworkElement _placementTarget;

        /// <summary>
        /// Region the overlay is centred in when the two-argument constructor is used. It stays
        /// null with the one-argument constructor, where the main view's rightBorder is used
        /// instead.
        /// </summary>
        private FrameworkElement parentPanel;

        private Window owner;

        /// <summary>
        /// Set only by StopLoadingOverlay. While false, the closing handler cancels the close.
        /// </summary>
        private bool isFromStop = false;

        /// <summary>
        /// The rightBorder subscribed by the one-argument constructor. It is non-null only when
        /// that constructor reached its subscriptions, and it tells the closing handler to remove
        /// them.
        /// </summary>
        private FrameworkElement borderElement;

        /// <summary>
        /// Lambda handlers are kept in fields because removing an event handler needs a delegate
        /// equal to the one added, and a fresh lambda would not match.
        /// </summary>
        private EventHandler ownerLocationHandler;

        private SizeChangedEventHandler borderSizeHandler;

        /// <summary>
        /// Centres the overlay on the main cloud view's rightBorder and uses the placement target
        /// only to find the owner window and size the overlay. With no owner window or no main
        /// view, nothing is subscribed and the window is never shown.
        /// </summary>
        public LoadingOverlay(FrameworkElement placementTarget)
        {
            InitializeComponent();
            _placementTarget = placementTarget;
            owner = System.Windows.Window.GetWindow(placementTarget);
            if (owner == null)
                return;

            MainCloudControl parent = ProgramCaches.getInstence().MainCloudView;
            if (parent == null)
            {
                return;
            }
            ownerLocationHandler = new EventHandler((b,c) => {
                OnSizeLocationChanged(parent.rightBorder.ActualWidth, parent.rightBorder.ActualHeight);
            });
            owner.LocationChanged += ownerLocationHandler;
            borderElement = parent.rightBorder;
            borderSizeHandler = new SizeChangedEventHandler((object sender, SizeChangedEventArgs e) =>
            {
                OnSizeLocationChanged(e.NewSize.Width, e.NewSize.Height);
            });
            parent.rightBorder.SizeChanged += borderSizeHandler;
            // Owner is set and the window shown only once the owner is visible. Until then, the
            // visibility-change lambda does it.
            if (owner.IsVisible)
            {
                this.Owner = owner;
                this.Show();
                // Positioning runs after Show, so the overlay has a window handle and an actual
                // size to centre with.
                OnSizeLocationChanged(parent.rightBorder.ActualWidth, parent.rightBorder.ActualHeight);
            }
            else
            {
                owner.IsVisibleChanged += new DependencyPropertyChangedEventHandler((b, c) => {
                    if (owner.IsVisible)
                    {
                        this.Owner = owner;
                        this.Show();
                        OnSizeLocationChanged(parent.rightBorder.ActualWidth, parent.rightBorder.ActualHeight);
                    }
                });
            }

        }

        /// <summary>
        /// Centres the overlay on the given panel and subscribes the named handlers that the
        /// closing handler later removes.
        /// </summary>
        public LoadingOverlay(FrameworkElement panel, FrameworkElement placementTarget)
        {
            InitializeComponent();
            _placementTarget = placementTarget;
            parentPanel = panel;
            owner = System.Windows.Window.GetWindow(placementTarget);
            if (owner == null)
                return;

            //监听主窗口的位置改变
            owner.LocationChanged += new EventHandler(Owner_LocationChanged);

            //监听图表的大小变化
            panel.SizeChanged += new SizeChangedEventHandler(Panel_SizeChanged);

            //显示对话框
            if (owner.IsVisible)
            {
                this.Owner = owner;
                this.Show();
                OnSizeLocationChanged(panel.ActualWidth, panel.ActualHeight);
            }
            else
            {
                owner.IsVisibleChanged += new DependencyPropertyChangedEventHandler(Owner_IsVisibleChanged);
            }

        }

        /// <summary>
        /// Deferred first show for the two-argument constructor, where parentPanel is always set.
        /// </summary>
        void Owner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (owner.IsVisible)
            {
                this.Owner = owner;
                this.Show();
                OnSizeLocationChanged(parentPanel.ActualWidth, parentPanel.ActualHeight);
            }
        }

        private void Panel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnSizeLocationChanged(e.NewSize.Width, e.NewSize.Height);
        }

        /// <summary>
        /// Moving the owner doesn't change the panel's size, so its current ActualWidth and
        /// ActualHeight are reused.
        /// </summary>
        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            if (parentPanel != null)
            {
                OnSizeLocationChanged(parentPanel.ActualWidth, parentPanel.ActualHeight);
            }
        }

        /// <summary>
        /// 根据父容器的大小调整加载窗口的位置
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void OnSizeLocationChanged(double width, double height)
        {
            try
            {
                MainCloudControl ParentControl = ProgramCaches.getInstence().MainCloudView;
                // All four must be present: the target must be in a displayed visual tree, and the
                // overlay must already have an Owner, which is set only just before Show.
                if (PresentationSource.FromVisual(_placementTarget) != null && _placementTarget != null && Owner != null && ParentControl != null)
                {
                    Point location = _placementTarget.PointFromScreen(new Point(0, 0));
                    // Example: an 800x600 region and a 200x100 overlay give (300, 250), the
                    // top-left corner that centres the overlay inside the region.
                    location = new Point((width - this.ActualWidth) / 2, (height - this.ActualHeight) / 2);
                    // The window is sized from the placement target, not from the region.
                    Point size = new Point(_placementTarget.ActualWidth, _placementTarget.ActualHeight);

                    HwndSource wpfHandle = (HwndSource)HwndSource.FromVisual(Owner);//PresentationSource能获取当前的PresentedSource
                    HwndTarget windowTarget = wpfHandle.CompositionTarget;

                    // Region coordinates become owner client coordinates and then device pixels,
                    // so at 150% scaling (300, 250) becomes (450, 375). ClientToScreen then adds
                    // the owner's client origin on the screen.
                    location = (parentPanel ?? ParentControl.rightBorder).TranslatePoint(location, Owner);
                    location = windowTarget.TransformToDevice.Transform(location);
                    size = windowTarget.TransformToDevice.Transform(size);

                    Win32.POINT newPoint = new Win32.POINT(location);
                    Win32.ClientToScreen(wpfHandle.Handle, ref newPoint);
                    Win32.POINT newSize = new Win32.POINT(size);

                    // The overlay's own handle, which is null before the window has been shown; in
                    // that case the move is skipped.
                    wpfHandle = (HwndSource)HwndSource.FromVisual(this);
                    if (wpfHandle != null)
                    {
                        Win32.MoveWindow(wpfHandle.Handle, newPoint.X, newPoint.Y, newSize.X, newSize.Y, true);
                    }

                    // The content grid is made visible here, after the window has been placed.
                    if (this.MainGrid.Visibility == Visibility.Collapsed)
                    {
                        this.MainGrid.Visibility = Visibility.Visible;
                    }
                    if (this.IsActive)
                    {
                        this.Show();
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in the conversion is logged and the overlay stays where it was.
                LogMessager.Write(
                    $"StackTrace:{e.StackTrace}---Message:{e.Message}",
                    LogMessager.LogMessageType.ERROR);
            }
        }

        /// <summary>
        /// Marks the close as intended so the closing handler lets it proceed.
        /// </summary>
        public void StopLoadingOverlay()
        {
            isFromStop = true;
            this.Close();
        }

        /// <summary>
        /// Closing handler: a close not started by StopLoadingOverlay is cancelled. The named
        /// handlers are removed through new delegates, which works because delegates to the same
        /// method and instance compare equal.
        /// </summary>
        private void WebBrowserWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!isFromStop)
            {
                e.Cancel = true;
            }
            if (owner != null)
            {
                owner.LocationChanged -= new EventHandler(Owner_LocationChanged);//释放时一定要将加载事件取消，否则内存会激流涌动
                owner.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(Owner_IsVisibleChanged);
            }
            if (parentPanel != null)
            {
                parentPanel.SizeChanged -= new SizeChangedEventHandler(Panel_SizeChanged);
            }
            if (borderElement != null)
            {
                // owner is non-null here, since borderElement is assigned only after the owner
                // check passed.
                owner.LocationChanged -= ownerLocationHandler;
                borderElement.SizeChanged -= borderSizeHandler;
            }
        }

        private void WebBrowserWindow_Loaded(object sender, RoutedEventArgs e)
        {
            StartLoading();
        }

        /// <summary>
        /// Rotates loading_cir_img from its current angle to 360 degrees over one second and
        /// repeats forever. The target path needs the image's RenderTransform to be a
        /// RotateTransform.
        /// </summary>
        private void StartLoading()
        {
            Storyboard storyBoard = new Storyboard();

            DoubleAnimationUsingKeyFrames key = new DoubleAnimationUsingKeyFrames();
            key.BeginTime = TimeSpan.FromSeconds(0);
            SplineDoubleKeyFrame SplinedoubleKeyFrame2 = new SplineDoubleKeyFrame();
            SplinedoubleKeyFrame2.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1));
            SplinedoubleKeyFrame2.Value = 360;
            key.KeyFrames.Add(SplinedoubleKeyFrame2);
            Storyboard.SetTarget(key, loading_cir_img);
            Storyboard.SetTargetProperty(key, new PropertyPath("RenderTransform.(RotateTransform.Angle)"));
            storyBoard.Children.Add(key);
            storyBoard.RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;
            loading_cir_img.BeginStoryboard(storyBoard);
        }
    }
}
