using System;
using System.Windows;
using System.Windows.Media;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.LoginView;
using AnyTrans_for_Cloud.ViewModel;

namespace AnyTrans_for_Cloud
{
    /// <summary>
    /// 程序入口: 创建主窗口并显示登录界面, 登录后的界面由各ViewModel创建
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Window size is settled before the main window is built, so it is created at its final
        /// size. Order matters further down: ShowSigninView reads MainWinView from the caches.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ProgramCaches caches = ProgramCaches.getInstence();
            SoftwareConfiguration config = SoftwareConfiguration.GetInstance();
            if (!string.IsNullOrEmpty(config.fontFamily))
            {
                caches.GlobalFont = new FontFamily(config.fontFamily);
            }
            // Worked example: a 1024x738 work area gives 1024 x 700 and InitMax true. A 1920x1040
            // work area gives 1100 x 700 and InitMax false.
            Rect workArea = SystemParameters.WorkArea;
            caches.WindowWidth = Math.Min(1100, workArea.Width);
            caches.WindowHeight = Math.Min(700, workArea.Height);
            caches.InitMax = workArea.Width <= 1100 || workArea.Height <= 700;

            var mainWindow = new AnyTrans_for_Cloud.MainWindow { FontFamily = caches.GlobalFont };
            // Must be cached before ShowSigninView runs, or the sign-in view would be built but
            // never placed in a window.
            caches.MainWinView = mainWindow;
            MainWindow = mainWindow;

            ShowSigninView();
            mainWindow.Show();
        }

        /// <summary>
        /// Shows a new sign-in page, with the users signed in before, in the main window
        /// </summary>
        public static void ShowSigninView()
        {
            SigninViewModel signinViewModel = new SigninViewModel();
            SigninView signinView = new SigninView { DataContext = signinViewModel };
            signinViewModel.SigninViewControl = signinView;
            signinViewModel.LoadRecordUsers();
            MainWindow mainWindow = ProgramCaches.getInstence().MainWinView;
            // Without a cached main window the view is still created and its users loaded, but
            // nothing shows it.
            if (mainWindow != null)
            {
                mainWindow.ControlContent = signinView;
            }
        }
    }
}
