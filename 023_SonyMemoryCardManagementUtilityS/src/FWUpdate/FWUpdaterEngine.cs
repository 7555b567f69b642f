/*
 * Maps each UpdateDevice value to its concrete update engine and creates a new engine on every
 * call. Callers in the update window create one per drive probe and call End on it afterwards.
 */
namespace Sony.MemoryCardManagementUtility.SxS.Main.FWUpdate
{
    /// <summary>
    /// ファームウェアアップデートエンジンを生成します
    /// </summary>
    public static class FWUpdaterEngine
    {
        #region デバイスの種類
        /// <summary>
        /// デバイスの種類
        /// </summary>
        public enum UpdateDevice
        {
            /// <summary>
            /// Hanuman
            /// </summary>
            SBAC_US10,

            /// <summary>
            /// Hanuman2
            /// </summary>
            SBAC_US20,

            /// <summary>
            /// Toucan
            /// </summary>
            SBAC_US30,

            /// <summary>
            /// UT100(XQD)
            /// </summary>
            SBAC_UT100,
        }
        #endregion

        #region メソッド
        /// <summary>
        /// ファームウェアアップデートエンジンの生成
        /// </summary>
        /// <returns></returns>
        internal static IFWUpdaterEngine GetFWUpdaterEngine(UpdateDevice deviceType)
        {
            //Default
            if (deviceType == UpdateDevice.SBAC_US10)
                return new HanumanFWUpdaterEngine();
            else if (deviceType == UpdateDevice.SBAC_US20)
                return new SBACUS20FWUpdaterEngine();
            else if (deviceType == UpdateDevice.SBAC_US30)
                return new SBACUS30FWUpdaterEngine();
            else if (deviceType == UpdateDevice.SBAC_UT100)
                return new SBACUT100FWUpdaterEngine();

            // Reached only for a value outside the four enum members, for example an integer cast
            // to UpdateDevice; mediaExistCheckLoop treats a null engine as a failed check.
            return null;
        }
        #endregion
    }
}
