/*
 * COM interface for activating an app by its AppUserModelID: with arguments, for files, or for a
 * protocol. Each call reports the started process id through an out parameter. Because the
 * interface is IUnknown-based, its methods are bound by position, so their declared order must
 * stay fixed.
 */
using System;
using System.Runtime.InteropServices;

namespace WeltaRa.Browser.Impl
{
    [ComImport, Guid("2e941141-7f97-4756-ba1d-9decde894a3d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IApplicationActivationManager
    {
        IntPtr ActivateApplication([In] String appUserModelId, [In, MarshalAs(UnmanagedType.LPWStr)] String arguments, [In] ActivateOptions options, out UInt32 processId);
        IntPtr ActivateForFile([In] String appUserModelId, [In] IntPtr itemArray, [In, MarshalAs(UnmanagedType.LPWStr)] String verb, out UInt32 processId);
        IntPtr ActivateForProtocol([In] String appUserModelId, [In] IntPtr itemArray, out UInt32 processId);
    }
}
