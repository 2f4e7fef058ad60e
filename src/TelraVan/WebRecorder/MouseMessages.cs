/*
 * Lists mouse message codes taken from the Win32 WM_ values, plus WM_MOUSE_CLEAR, which is 0. The
 * declaration order is not the numeric order.
 */
namespace TelraVan.WebRecorder
{
    public enum MouseMessages
    {
        WM_LBUTTONDOWN = 0x0201,
        WM_LBUTTONUP = 0x0202,
        WM_LBUTTONDBLCLK = 0x0203,
        WM_MOUSEMOVE = 0x0200,
        WM_MOUSEWHEEL = 0x020A,
        WM_RBUTTONDOWN = 0x0204,
        WM_RBUTTONUP = 0x0205,
        WM_MOUSE_CLEAR = 0,
    }
}
