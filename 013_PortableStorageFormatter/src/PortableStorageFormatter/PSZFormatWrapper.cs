/*
 * Gives static access to a single PSZFormat instance: SetPSZFormat stores it in a private static
 * field, and every other method forwards to that instance. Each forwarder first checks the field
 * for null, so calls made before an instance is set do nothing or return a default (false, null or
 * string.Empty) rather than throwing.
 */
namespace PortableStorageFormatter
{
    internal static class PSZFormatWrapper
    {
        /// <summary>
        /// Shared by all callers of the class; SetPSZFormat replaces it, and setting null puts
        /// every forwarder back to its default result.
        /// </summary>
        private static PSZFormat PSZFormatUC;

        /// <summary>
        /// PSZFormat をセットする
        /// </summary>
        /// <param name="value1"></param>
        public static void SetPSZFormat(PSZFormat value1)
        {
            PSZFormatWrapper.PSZFormatUC = value1;
            return;
        }

        /// <summary>
        /// FormattingPhysicalDrive をセットする
        /// </summary>
        /// <param name="fpd"></param>
        public static void SetFormattingPhysicalDrive(string fpd)
        {
            if (PSZFormatWrapper.PSZFormatUC != null)
            {
                PSZFormatWrapper.PSZFormatUC.formattingPhysicalDrive = fpd;
            }
        }

        /// <summary>
        /// DeviceListDataをセットする
        /// </summary>
        /// <param name="driveLetters"></param>
        public static void SetDeviceListDataSrc(object driveLetters)
        {
            if (PSZFormatWrapper.PSZFormatUC != null)
            {
                // The second argument is taken from the stored instance's own FormatObj, so only
                // the drive data comes from the caller.
                PSZFormatWrapper.PSZFormatUC.SetDeviceListDataSrc(driveLetters, PSZFormatWrapper.PSZFormatUC.FormatObj);
            }
        }

        /// <summary>
        /// 同行デバイスの情報が存在しているかを判断する
        /// </summary>
        /// <param name="driveIndex"></param>
        /// <returns></returns>
        public static bool ExistDiskInfoData(string driveIndex)
        {
            // False both when no instance is set and when the instance reports no data for
            // driveIndex.
            if (PSZFormatWrapper.PSZFormatUC != null && PSZFormatWrapper.PSZFormatUC.ExistDiskInfoData(driveIndex) == true)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 同期用のオブジェクトをゲットする
        /// </summary>
        /// <returns></returns>
        public static object GetSyncObject()
        {
            if(PSZFormatWrapper.PSZFormatUC != null)
            {
                return PSZFormatWrapper.PSZFormatUC.syncObject;
            }
            // Null when no instance is set; a caller that locks on the result must check it first,
            // since lock on null throws.
            return null;
        }

        /// <summary>
        /// DriveListDataをクリアする
        /// </summary>
        public static void ListClean()
        {
            if(PSZFormatWrapper.PSZFormatUC != null)
            {
                PSZFormatWrapper.PSZFormatUC.ListClean();
            }
        }

        /// <summary>
        /// DeviceListDataから一つ目のドライブを取り出す
        /// </summary>
        /// <returns></returns>
        public static string GetFirstDriveFromDeviceListData()
        {
           if(PSZFormatWrapper.PSZFormatUC != null)
            {
                return PSZFormatWrapper.PSZFormatUC.GetFirstDriveFromDeviceListData();
            }
            return string.Empty;
        }
    }
}
