/*
 * Exposes the kernel32 SetErrorMode call, which sets the process error mode and returns the
 * previous mode.
 */
using System.Runtime.InteropServices;

namespace Sony.MemoryCardManagementUtility.Lib.Backup
{
    class Win32Import
    {
        public enum ErrorModes : uint
        {
            FAILCRITICALERRORS = 1u
        }

        [DllImport("kernel32.dll")]
        public static extern uint SetErrorMode(uint mode = 0u);
    }
}
