/*
 * Parses a decimal number string with the invariant culture, so "1.5" always reads as one and a
 * half whatever the user's locale decimal separator is.
 */
using System.Globalization;

namespace Sony.MemoryCardManagementUtility.SxS.Main.FWUpdate
{
    static class FWUpdateCommon
    {
        #region メソッド

        /// <summary>
        /// カルチャに依存しない double値の変換あるいは解析
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static double DoubleParseInvariantCulture(string s)
        {
            return double.Parse((string)s, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
