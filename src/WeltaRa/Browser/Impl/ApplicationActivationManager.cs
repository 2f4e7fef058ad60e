using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WeltaRa.Browser.Impl
{
    /// <summary>
    /// Bit flags for activation; values are powers of two so they can be combined.
    /// </summary>
    public enum ActivateOptions
    {
        None = 0x00000000,  // No flags set
        DesignMode = 0x00000001,  // The application is being activated for design mode, and thus will not be monitored for
        // failures which are typical of normal (i.e. non-design) activations.
        NoErrorUI = 0x00000002,  // Do not show an error dialog if the app fails to activate.                                
        NoSplashScreen = 0x00000004,  // Do not show the splash screen when activating the app.
    }

    /// <summary>
    /// Creating this class creates the COM object with this class id; the runtime forwards each
    /// extern member to it.
    /// </summary>
    [ComImport, Guid("45BA127D-10A8-46EA-8AB7-56EA9078943C")]//Application Activation Manager
    class ApplicationActivationManager : IApplicationActivationManager
    {
        /// <summary>
        /// The extern signatures must match IApplicationActivationManager exactly or the COM call
        /// breaks.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public extern IntPtr ActivateApplication([In] String appUserModelId, [In, MarshalAs(UnmanagedType.LPWStr)] String arguments, [In] ActivateOptions options, out UInt32 processId);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public extern IntPtr ActivateForFile([In] String appUserModelId, [In] IntPtr itemArray, [In, MarshalAs(UnmanagedType.LPWStr)] String verb, out UInt32 processId);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public extern IntPtr ActivateForProtocol([In] String appUserModelId, [In] IntPtr itemArray, out UInt32 processId);
    }
}
