/*
 * Works out a memory card's life state from three raw values: a 16-bit lifetime word, an
 * alternative block rate and an expire byte. The results are Good, Warning, Bad or not supported.
 * One overload returns the localized text for the state, another returns the enum, and the string
 * overload turns that text back into the enum. The thresholds are repeated in the two numeric
 * overloads, so a change must be made in both.
 */
namespace Sony.MemoryCardManagementUtility.SxS.Main
{
    /// <summary>
    /// ソニックステージのLifeステータス表情のロジック的な処理ここから
    /// </summary>
    public static class SxSMediaStatusLib
    {
        /// <summary>
        /// The alias names share the underlying values of the first four members; for example Red,
        /// FinalStage and WriteError all equal Bad. Because of that, ToString on such a value may
        /// return any of its names, and a switch cannot have separate cases for two aliases.
        /// </summary>
        public enum SxSMediaStatus
        {
            Bad,        // 悪い
            Warning,    // 注意
            Good,       // 良い
            NotSupport, // 未対応
            // Names the callers use for the same states.
            FinalStage = Bad, Red = Bad, WriteError = Bad, Yellow = Warning, Green = Good, NoAnswer = NotSupport,
            SxSMediaStatus_MediaStatus_Bad = Bad, SxSMediaStatus_MediaStatus_Warning = Warning, SxSMediaStatus_MediaStatus_Good = Good,
        }

        /// <summary>
        /// ソニックステージのステータス判定を行う。
        /// (使用する判定値はstring)
        /// </summary>
        /// <param name="lifetime">lifetime値</param>
        /// <param name="alternativerate">代替ブロック値</param>
        /// <param name="expirebit">メディアexpire値</param>
        /// <returns>文字列</returns>
        public static string GetMediaStatus(ushort lifetime, byte alternativerate, byte expirebit)
        {
            string status = "-";

            // A state is given only when bit 15 of lifetime is set and expirebit is not 0xFF;
            // otherwise the result stays "-". For example, 0x0050 has bit 15 clear and gives "-".
            if (((lifetime & 0x8000) != 0) && (expirebit != 0xff))
            {
                // The low 15 bits are compared as a count. 0x8064 gives 100 and is Bad, and so is
                // any expirebit other than 0, or alternativerate exactly 95. 0x805F gives 95 and
                // is Warning, and 0x8050 gives 80 and is Good.
                if (((lifetime & 0x7FFF) >= 100) || (alternativerate == 95) || (expirebit != 0))
                {
                    status = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0045");
                }
                else if ((lifetime & 0x7FFF) >= 95)
                {
                    status = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0044");
                }
                else
                {
                    status = Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0043");
                }
            }

            return status;
        }

        /// <summary>
        /// 文字列タイプのソニックステージ
        /// ステータス判定を行いEnum値を返す。
        /// </summary>
        /// <param name="status">ステータス文字列</param>
        /// <returns>ステータスEnum</returns>
        public static SxSMediaStatus GetMediaStatus(string status)
        {
            SxSMediaStatus mediaStatus = SxSMediaStatus.NotSupport;

            // The input is compared against the same localized texts, so only text produced in the
            // current language maps back to a state. "-" and any other text give NotSupport.
            if (status == Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0043"))
            {
                mediaStatus = SxSMediaStatus.Good;
            }
            else if (status == Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0044"))
            {
                mediaStatus = SxSMediaStatus.Warning;
            }
            else if (status == Main.SatelliteMessage.GetMessage("NormalMsg_01_0000_0045"))
            {
                mediaStatus = SxSMediaStatus.Bad;
            }

            return mediaStatus;
        }

        /// <summary>
        ///     DataGridのコンテキストメニューでしか使用していない。
        /// </summary>
        /// <param name="lifetime">上書き回数</param>
        /// <param name="alternativerate">代替ブロック率</param>
        /// <param name="expirebit">expireビット</param>
        /// <returns>ステッアス列挙体</returns>
        public static SxSMediaStatus GetMediaStatusValue(ushort lifetime, byte alternativerate, byte expirebit)
        {
            // Uses the same conditions as the string overload, but returns the enum instead of the
            // localized text.
            SxSMediaStatus status = SxSMediaStatus.NotSupport;

            if (((lifetime & 0x8000) != 0) && (expirebit != 0xff))
            {
                if (((lifetime & 0x7fff) >= 100) || (alternativerate == 95) || (expirebit != 0))
                {
                    status = SxSMediaStatus.Bad;
                }
                else if ((lifetime & 0x7FFF) >= 95)
                {
                    status = SxSMediaStatus.Warning;
                }
                else
                {
                    status = SxSMediaStatus.Good;
                }
            }

            return status;
        }
    }
}
