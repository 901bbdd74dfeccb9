/*
 * Exposes four user32 functions through P/Invoke, so managed code can read a window's screen
 * rectangle, move and resize it, send it a message and change the cursor's display counter.
 */
using System;
using System.Runtime.InteropServices;

namespace NemoVideoWindow
{
    /// <summary>
    /// user32 calls used by the windows: window rectangles, moving, sizing messages and the cursor.
    /// </summary>
    public static class Win32Api
    {
        /// <summary>
        /// Sequential layout matches the native RECT; Right and Bottom are edge coordinates, so
        /// width is Right minus Left.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern int ShowCursor(bool bShow);
    }
}
