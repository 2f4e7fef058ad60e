using System.Drawing;
using System.Runtime.InteropServices;

namespace TelraVan.WebRecorder
{
    /// <summary>
    /// Win32 POINT structure: a screen or client position in pixels. Field order matches the
    /// native struct, so do not reorder fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;

        public POINT(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public Point ConvertToDrawingPoint()
        {
            return new Point(x, y);
        }
    }
}
