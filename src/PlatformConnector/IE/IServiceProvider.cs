using System;
using System.Runtime.InteropServices;

namespace PlatformConnector.IE
{
    /// <summary>
    /// The COM IServiceProvider of an Internet Explorer window (not System.IServiceProvider), used
    /// to reach the web browser of a cross-domain frame.
    /// </summary>
    [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IServiceProvider
    {
        void QueryService(ref Guid guidService, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppvObject);
    }
}
