using System;
using System.Runtime.InteropServices;
using mshtml;
using NLog;

namespace PlatformConnector.IE
{
    /// <summary>
    /// Gets the DOM document of an Internet Explorer window ("Internet Explorer_Server") through
    /// the WM_HTML_GETOBJECT message. Windows only.
    /// </summary>
    public class IEConnector
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private const uint SMTO_ABORTIFHUNG = 0x0002;
        private static Guid IID_IHTMLDocument2 = new Guid("332C4425-26CB-11D0-B483-00C04FD90119");

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam, uint fuFlags, uint uTimeout, out UIntPtr lpdwResult);

        [DllImport("oleacc.dll", PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Interface)]
        private static extern object ObjectFromLresult(UIntPtr lResult, [MarshalAs(UnmanagedType.LPStruct)] Guid refiid, IntPtr wParam);

        /// <summary>
        /// Returns the document shown in the given window, or null when it cannot be reached.
        /// </summary>
        public IHTMLDocument2 DocumentFromDOM(IntPtr hwnd)
        {
            try
            {
                uint msg = RegisterWindowMessage("WM_HTML_GETOBJECT");
                UIntPtr result;
                SendMessageTimeout(hwnd, msg, IntPtr.Zero, IntPtr.Zero, SMTO_ABORTIFHUNG, 1000, out result);
                if (result == UIntPtr.Zero)
                {
                    return null;
                }
                return ObjectFromLresult(result, IID_IHTMLDocument2, IntPtr.Zero) as IHTMLDocument2;
            }
            catch (Exception e)
            {
                logger.Warn(e, "Cannot get the document of window " + hwnd);
                return null;
            }
        }
    }
}
