using Sony.MemoryCardManagementUtility.SxS.Main;

namespace Sony.MemoryCardManagementUtility.SxS.Information
{
    /// <summary>
    /// Lifetime checks on the stored status text, as the library panel makes them.
    /// </summary>
    static class Util
    {
        /// <summary>
        /// False when the card has reached its rewriting life limit.
        /// </summary>
        public static bool CheckLifeTimeLimit(string lifeTimeStatus)
        {
            return SxSMediaStatusLib.GetMediaStatus(lifeTimeStatus) != SxSMediaStatusLib.SxSMediaStatus.Bad;
        }

        /// <summary>
        /// False when the card is past the rewriting life warning.
        /// </summary>
        public static bool CheckLifeTimeWarning(string lifeTimeStatus)
        {
            return SxSMediaStatusLib.GetMediaStatus(lifeTimeStatus) != SxSMediaStatusLib.SxSMediaStatus.Warning;
        }
    }
}
