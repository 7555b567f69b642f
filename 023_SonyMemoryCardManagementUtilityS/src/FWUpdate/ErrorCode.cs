namespace Sony.MemoryCardManagementUtility.SxS.Main.FWUpdate
{
    /// <summary>
    /// エラーコードを管理する静的クラス
    /// </summary>
    static class ErrorCode
    {
        /// <summary>
        /// USアップデートキャンセル時
        /// </summary>
        public static string CancelForSBAC_US10 = "4001";

        /// <summary>
        /// USアップデート中にエラー発生時
        /// </summary>
        public static string FailedForSBAC_US10 = "4002";

        /// <summary>
        /// US2アップデートキャンセル時
        /// </summary>
        public static string CancelForSBAC_US20 = "4003";

        /// <summary>
        /// US2アップデート中にエラー発生時
        /// </summary>
        public static string FailedForSBAC_US20 = "4004";

        /// <summary>
        /// US3アップデートキャンセル時
        /// </summary>
        public static string CancelForSBAC_US30 = "4005";

        /// <summary>
        /// US3アップデート中にエラー発生時
        /// </summary>
        public static string FailedForSBAC_US30 = "4006";

        /// <summary>
        /// UT100アップデートキャンセル時
        /// </summary>
        public static string CancelForSBAC_UT100 = "4007";

        /// <summary>
        /// UT100アップデート中にエラー発生時
        /// </summary>
        public static string FailedForSBAC_UT100 = "4008";
    }
}
