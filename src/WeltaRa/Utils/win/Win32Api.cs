using System;
using System.Runtime.InteropServices;

namespace WeltaRa.Utils.win
{
    /// <summary>
    /// user32 calls for layered (transparent) windows.
    /// </summary>
    public class Win32Api
    {
        [Flags]
        public enum LayeredWindowAttributes : uint
        {
            ColorKey = 0x1,
            Alpha = 0x2
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetLayeredWindowAttributes(IntPtr hwnd, int crKey, byte bAlpha, LayeredWindowAttributes dwFlags);
    }
}
