/*
 * Thin static pass-through to PSFUtilLibraryInternal for drive layout queries, volume dismount and
 * unlock, GPT layout setup and device-notification unregistering. No method adds logic of its own:
 * each one forwards its arguments and returns the native result unchanged.
 */
namespace Sony.PSFUtilWrapper
{
    public class DiskController
    {
        /// <summary>
        /// Both pointers are static, so every caller in the process shares the same values.
        /// </summary>
        static unsafe private void* LockDrive = (void*)(-1);
        static unsafe private void* DeviceNotify = null;

        public static unsafe void UnregisterDeviceNotificationWrap()
        {
            PSFUtilLibrary.PSFUtilLibraryInternal.UnregisterDeviceNotification(DeviceNotify);
                
        }

        public static DriveLayoutInfo GetDriveLayoutInfo(string device)
        {
            return PSFUtilLibrary.PSFUtilLibraryInternal.GetDriveLayoutInfo(device);
        }

        public static bool DismountVolume(string[] volumes)
        {
            return PSFUtilLibrary.PSFUtilLibraryInternal.DismountVolume(volumes);
        }

        public static bool UnLockVolume(string volume)
        {
            return PSFUtilLibrary.PSFUtilLibraryInternal.UnLockVolume(volume);
        }

        /// <summary>
        /// Returns the size of the new data partition in bytes, or 0 on failure.
        /// </summary>
        public static ulong SetDriveLayoutExForGPT(string device)
        {
            return PSFUtilLibrary.PSFUtilLibraryInternal.SetDriveLayoutExForGPT(device);
        }

        private static void OutputlogW(string msg)
        {
            DebugLib.WriteLogW(msg);
        }
        private static void OutputlogD(string msg)
        {
            DebugLib.WriteLogD(msg);
        }
    }
}
