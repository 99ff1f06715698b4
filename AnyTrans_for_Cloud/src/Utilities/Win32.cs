using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace AnyTrans_for_Cloud.Utilities
{
    /// <summary>
    /// user32 的窗口坐标函数
    /// </summary>
    public static class Win32
    {
        /// <summary>
        /// Sequential layout matches the native POINT of two 32-bit ints passed by ref.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(Point point)
            {
                // The cast truncates toward zero, so 10.7 becomes 10.
                X = (int)point.X;
                Y = (int)point.Y;
            }
        }

        [DllImport("user32.dll")]
        public static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
    }
}
