/*
 * Defines a callback taking an int code and two pointer-sized arguments.
 */
using System;

namespace WebRecorderUtils
{
    public delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);
}
