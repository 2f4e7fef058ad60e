/*
 * Lists Win32 low-level keyboard hook flags. [Flags] lets them combine; for example, 0x90 means
 * injected and key up.
 */
using System;

namespace TelraVan.WebRecorder
{
    [Flags]
    public enum KBDLLHOOKSTRUCTFlags : uint
    {
        LLKHF_EXTENDED = 0x01,
        LLKHF_INJECTED = 0x10,
        LLKHF_ALTDOWN = 0x20,
        LLKHF_UP = 0x80,
    }
}
