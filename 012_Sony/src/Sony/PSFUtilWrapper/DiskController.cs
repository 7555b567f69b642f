namespace Sony.PSFUtilWrapper
{
    public class DiskController
    {
        /// <summary>
        /// Starts at -1 cast to a pointer, which is the Windows invalid-handle value.
        /// </summary>
        static unsafe private void* LockDrive = (void*)(-1);
        static unsafe private void* DeviceNotify = null;

        public static unsafe void UnregisterDeviceNotificationWrap()
        {
            // Passes whatever handle is stored, which is null by default.
            PSFUtilLibrary.PSFUtilLibraryInternal.UnregisterDeviceNotification(DeviceNotify);
                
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
