using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using AnyTrans_for_Cloud.View.ChildWindow;

namespace AnyTrans_for_Cloud.Utilities
{
    /// <summary>
    /// 子窗口管理：在 ChildBaseWindow 中模态显示内容，后开的先关
    /// </summary>
    public class ChildWindowManager
    {
        private static readonly ChildWindowManager _instance = new ChildWindowManager();
        /// <summary>
        /// Windows in open order; the last entry is the top one. It is used from any thread, so
        /// every access holds the lock on it.
        /// </summary>
        private readonly List<ChildBaseWindow> openWindows = new List<ChildBaseWindow>();

        public static ChildWindowManager GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// 显示 ChildWindowModel 的内容，其关闭事件关闭该窗口
        /// </summary>
        public void OpenChildWindow(ChildWindowModel childWindowModel, bool isShowTopButton)
        {
            ShowWindow(childWindowModel.ContentControl, isShowTopButton, window =>
            {
                // The model's close event closes exactly this window, not whichever window is on
                // top.
                childWindowModel.WindowClosedEvent += result => CloseWindow(window);
            });
        }

        public void OpenChildWindow(Control content, bool isShowTopButton = true)
        {
            ShowWindow(content, isShowTopButton, null);
        }

        /// <summary>
        /// 关闭最后打开的子窗口
        /// </summary>
        public void CloseChildWindow()
        {
            // The top window is picked under the lock but closed outside it. With no windows open
            // it stays null and nothing happens.
            ChildBaseWindow window = null;
            lock (openWindows)
            {
                if (openWindows.Count > 0)
                {
                    window = openWindows[openWindows.Count - 1];
                }
            }
            CloseWindow(window);
        }

        private void ShowWindow(object content, bool isShowTopButton, Action<ChildBaseWindow> prepare)
        {
            if (Application.Current == null)
            {
                return;
            }
            // Invoke is synchronous and ShowDialog is modal, so the caller stays blocked until
            // this child window closes.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ChildBaseWindow window = new ChildBaseWindow();
                window.SetWindowTitle();
                window.ControlContent = content;
                window.TopButtonVisibility = isShowTopButton ? Visibility.Visible : Visibility.Collapsed;
                Window owner = Application.Current.MainWindow;
                // Owner must be a visible window other than the new one. WPF makes the first
                // window created the MainWindow, so the new window may be it.
                if (owner != null && owner != window && owner.IsVisible)
                {
                    window.Owner = owner;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                else
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                // Also drops windows the user closes outside this class.
                window.Closed += (s, e) =>
                {
                    lock (openWindows)
                    {
                        openWindows.Remove(window);
                    }
                };
                // Runs before Add and ShowDialog, so handlers are in place before the window can
                // close.
                prepare?.Invoke(window);
                lock (openWindows)
                {
                    openWindows.Add(window);
                }
                window.ShowDialog();
            }));
        }

        private void CloseWindow(ChildBaseWindow window)
        {
            if (window == null || Application.Current == null)
            {
                return;
            }
            // Queued rather than invoked, so a background caller never waits on the modal loop.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                lock (openWindows)
                {
                    // A window already removed is not closed again, e.g. when the model and
                    // CloseChildWindow both close it.
                    if (!openWindows.Remove(window))
                    {
                        return;
                    }
                }
                window.Close();
            }));
        }
    }
}
