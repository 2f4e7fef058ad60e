/*
 * Mirrors the Win32 low-level mouse hook structure, so the field order must not change.
 */
namespace TelraVan.WebRecorder
{
    public struct MSLLHOOKSTRUCT
    {

        public POINT pt;
        public uint mouseData;
        public uint flags;
        public uint time;
        public System.IntPtr dwExtraInfo;
    }
}
