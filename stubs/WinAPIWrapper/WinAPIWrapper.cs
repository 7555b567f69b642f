// Stand-in for the Win32 declarations that 020's Remounter calls on a card volume (kernel32
// CreateFile, CloseHandle and DeviceIoControl lock/unlock/dismount/set partition information;
// shell32 SHChangeNotify). A volume handle here is an open handle of the device layer stand-in,
// so the controls act on the SimulatedSxSCard inserted under that drive.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Sony.MemoryCardManagementUtility.SxS.SxSAccess.Internal;

namespace Sony.MemoryCardManagementUtility.SxS.Format.Remounter
{
    public static class WinAPIWrapper
    {
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        private const uint FSCTL_LOCK_VOLUME = 0x00090018;
        private const uint FSCTL_UNLOCK_VOLUME = 0x0009001C;
        private const uint FSCTL_DISMOUNT_VOLUME = 0x00090020;
        private const uint IOCTL_DISK_SET_PARTITION_INFO = 0x0007C008;

        private static readonly Dictionary<IntPtr, SxSAccess.Internal.SxSAccess> Handles = new Dictionary<IntPtr, SxSAccess.Internal.SxSAccess>();
        private static int lastHandle;

        [StructLayout(LayoutKind.Sequential)]
        public struct SET_PARTITION_INFORMATION
        {
            public byte PartitionType;
        }

        public static IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes,
            uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile)
        {
            var volume = new SxSAccess.Internal.SxSAccess();
            if (!volume.Open(lpFileName, false)) return INVALID_HANDLE_VALUE;
            lock (Handles)
            {
                var handle = new IntPtr(++lastHandle);
                Handles[handle] = volume;
                return handle;
            }
        }

        public static bool CloseHandle(IntPtr hObject)
        {
            lock (Handles)
            {
                SxSAccess.Internal.SxSAccess volume;
                if (!Handles.TryGetValue(hObject, out volume)) return false;
                Handles.Remove(hObject);
                return volume.Close();
            }
        }

        public static bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, IntPtr lpInBuffer, uint nInBufferSize,
            IntPtr lpOutBuffer, uint nOutBufferSize, ref uint lpBytesReturned, IntPtr lpOverlapped)
        {
            SxSAccess.Internal.SxSAccess volume;
            lock (Handles)
            {
                if (!Handles.TryGetValue(hDevice, out volume)) return false;
            }
            lpBytesReturned = 0;
            switch (dwIoControlCode)
            {
                case FSCTL_LOCK_VOLUME: return volume.IoctlLock();
                case FSCTL_UNLOCK_VOLUME: return volume.IoctlUnlock();
                case FSCTL_DISMOUNT_VOLUME: return volume.IoctlDismount();
                case IOCTL_DISK_SET_PARTITION_INFO:
                    return nInBufferSize >= 1 && volume.IoctlSetPartitionInfo(Marshal.ReadByte(lpInBuffer));
                default: return false;
            }
        }

        /// <summary>
        /// Tells the shell that media came or went; the card itself is not touched.
        /// </summary>
        public static void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2)
        {
        }
    }
}
