/*
 * Mirrors the Win32 low-level keyboard and mouse hook structures, along with the mouse message
 * codes a hook callback receives.
 */
using System;

namespace TelraVan.WebRecorder
{
    /// <summary>
    /// The Flags attribute lets bits combine, so an injected key release is LLKHF_INJECTED |
    /// LLKHF_UP, which is 0x90.
    /// </summary>
    [Flags]
    public enum KBDLLHOOKSTRUCTFlags : uint
    {
        LLKHF_EXTENDED = 0x01,
        LLKHF_INJECTED = 0x10,
        LLKHF_ALTDOWN = 0x20,
        LLKHF_UP = 0x80,
    }

    /// <summary>
    /// Field order matches the Win32 low-level keyboard hook struct, so do not reorder fields.
    /// </summary>
    public struct KBDLLHOOKSTRUCT
    {
        public uint vkCode;
        public uint scanCode;
        public KBDLLHOOKSTRUCTFlags flags;
        public uint time;
        public IntPtr dwExtraInfo;
    }

    /// <summary>
    /// The field order follows the Win32 low-level mouse hook struct, the same layout rule as the
    /// keyboard struct above.
    /// </summary>
    public struct MSLLHOOKSTRUCT
    {
        public POINT pt;
        public uint mouseData;
        public uint flags;
        public uint time;
        public IntPtr dwExtraInfo;
    }

    /// <summary>
    /// Members are not in numeric order: WM_MOUSEMOVE, at 0x0200, is listed after the button codes.
    /// </summary>
    public enum MouseMessages
    {
        WM_LBUTTONDOWN = 0x0201,
        WM_LBUTTONUP = 0x0202,
        WM_LBUTTONDBLCLK = 0x0203,
        WM_MOUSEMOVE = 0x0200,
        WM_MOUSEWHEEL = 0x020A,
        WM_RBUTTONDOWN = 0x0204,
        WM_RBUTTONUP = 0x0205,
        WM_MOUSE_CLEAR = 0
    }
}
