using System;
using System.Text;
using System.Runtime.InteropServices;

namespace NemoVideoWindow.Debug
{
    /// <summary>
    /// P/Invoke declarations for user32, kernel32 and Gdi32. None of them set SetLastError, so
    /// Marshal.GetLastWin32Error is not meaningful after these calls.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// 得到当前最前端窗口的句柄
        /// </summary>
        /// <returns>当前最前端窗口的句柄(e.g. 15597506)</returns>
        [System.Runtime.InteropServices.DllImport("user32")]
        internal static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// 设置某一窗口为最前端窗体
        /// </summary>
        /// <param name="hWnd">窗口句柄</param>
        /// <returns>是否设置成功</returns>
        [System.Runtime.InteropServices.DllImport("user32")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// dwTime is in milliseconds and dwFlags combines the Win32 AW_* animation flags. It
        /// returns false if the window cannot be animated.
        /// </summary>
        [DllImport("user32")]
        internal static extern bool AnimateWindow(IntPtr hWnd, int dwTime, int dwFlags);

        /// <summary>
        /// 根据关键字从INI文件读取数据
        /// </summary>
        /// <param name="lpAppName">段落名</param>
        /// <param name="lpKeyName">键名</param>
        /// <param name="lpDefault">默认值</param>
        /// <param name="lpReturnedString">返回值</param>
        /// <param name="nSize">返回值的长度</param>
        /// <param name="lpFileName">INI文件路径名</param>
        [DllImport("kernel32")]
        internal static extern int GetPrivateProfileString(string lpAppName,
            string lpKeyName, string lpDefault, StringBuilder lpReturnedString,
            int nSize, string lpFileName);

        /// <summary>
        /// 写INI数据的方法
        /// </summary>
        /// <param name="lpApplicationName">索引</param>
        /// <param name="lpKeyName">关键字</param>
        /// <param name="lpString">值</param>
        /// <param name="lpFileName">路径</param>
        /// <returns>是否写入成功</returns>
        [DllImport("kernel32")]
        internal static extern int WritePrivateProfileString(string lpApplicationName,
            string lpKeyName, string lpString, string lpFileName);

        /// <summary>
        /// 设置转角的函数
        /// </summary>
        [DllImport("Gdi32.dll")]
        internal static extern IntPtr CreateRoundRectRgn
        (
            int nLeftRect,   // 'x-coordinate of upper-left corner
            int nTopRect,     // 'y-coordinate of upper-left corner
            int nRightRect, // 'x-coordinate of lower-right corner
            int nBottomRect, // 'y-coordinate of lower-right corner
            int nWidthEllipse, // 'width of ellipse
            int nHeightEllipse // 'height of ellipse
        );
    }

}
