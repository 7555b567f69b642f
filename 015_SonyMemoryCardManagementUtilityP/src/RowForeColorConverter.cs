using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Sony.MemoryCardManagementUtility.PSZ.Main;

namespace Sony.MemoryCardManagementUtility.PSZ.Library
{
    /// <summary>
    /// データグリッドのメディアの状態がエラーの場合はRowの前景色を赤くし、警告の場合は黄色くする。
    /// </summary>
    class RowForeColorConverter:IValueConverter
    {
        #region IValueConverter メンバ

        /// <summary>
        /// ソース値から、バインド ターゲット プロパティに渡す値を変換します。
        /// </summary>
        /// <param name="value">
        /// 変換元の値。
        /// </param>
        /// <param name="targetType">
        /// バインド ターゲット プロパティの型です。
        /// </param>
        /// <param name="parameter">
        /// 変換関数の省略可能な追加パラメータです。
        /// </param>
        /// <param name="culture">
        /// 変換で使用するカルチャ。
        /// </param>
        /// <returns>
        /// 変換された値。
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is the row's status text (DiskState). Null and "-" both give the default grey
            // without a status lookup.
            if (value == null)
            {
                return new SolidColorBrush(Color.FromRgb(220, 220, 220));
            }

            //Serial Number文字列取得
            string readOnlySerialNumber = System.Convert.ToString(value);

            if (readOnlySerialNumber == "-")
            {
                return new SolidColorBrush(Color.FromRgb(220, 220, 220));
            }

            //メディアの状態を取得し、エラーの場合は赤色、警告の場合は黄色、を返す
            if (PSZMediaStatusLib.GetMediaStatus(readOnlySerialNumber) == PSZMediaStatusLib.PSZMediaStatus.Bad)
            {
                // Error is tested first. A row that is neither error nor warning falls through to
                // the default grey, after up to two GetMediaStatus calls.
                return new SolidColorBrush(Color.FromRgb(255, 36, 36));
            }
            else if (PSZMediaStatusLib.GetMediaStatus(readOnlySerialNumber) == PSZMediaStatusLib.PSZMediaStatus.Warning)
            {
                // 220,220,0 is the same colour as the WarningChartColor default in Settings.
                return new SolidColorBrush(Color.FromRgb(220, 220, 0));
            }

            return new SolidColorBrush(Color.FromRgb(220, 220, 220));
        }

        /// <summary>
        /// バインド ターゲットから、バインド ソースに値を変換します。
        /// </summary>
        /// <param name="value">
        /// 変換するバインド ターゲット値。
        /// </param>
        /// <param name="targetType">
        /// 変換後の型です。
        /// </param>
        /// <param name="parameter">
        /// 変換関数の省略可能な追加パラメータです。
        /// </param>
        /// <param name="culture">
        /// 変換で使用するカルチャ。
        /// </param>
        /// <returns>
        /// 変換された値。
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //使われない
            return new SolidColorBrush(Color.FromRgb(220, 220, 220));
        }

        #endregion
    }

}
