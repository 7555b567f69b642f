/*
 * A WPF value converter that turns a media serial number into a row foreground brush. It returns
 * red for a write error, yellow for a warning, and light gray otherwise, including for null or "-"
 * values; the status comes from SxSMediaStatusLib.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using Sony.MemoryCardManagementUtility.SxS.Main;

namespace Sony.MemoryCardManagementUtility.SxS.Library
{
    class RowForeColorConverter : IValueConverter
    {
        #region IValueConverter メンバ

        public object Convert( object value,
                               Type targetType,
                               object parameter,
                               System.Globalization.CultureInfo culture )
        {
            if( value == null )
            {
                return new SolidColorBrush( Color.FromRgb( 220, 220, 220 ) );
            }
            // A value of "-" gets the default brush without a status lookup.
            string serialNumber = System.Convert.ToString( value );
            if( serialNumber == "-" )
            {                
                return new SolidColorBrush( Color.FromRgb( 220, 220, 220 ) );
            }

            // The status is queried once for each comparison, so a serial number that is not a
            // write error is looked up twice.
            if( SxSMediaStatusLib.GetMediaStatus( serialNumber ) ==
                SxSMediaStatusLib.SxSMediaStatus.WriteError )
            {
                return new SolidColorBrush( Color.FromRgb( 255, 36, 36 ) );   
            }
            else if( SxSMediaStatusLib.GetMediaStatus( serialNumber ) ==
                SxSMediaStatusLib.SxSMediaStatus.Warning )
            {
                return new SolidColorBrush( Color.FromRgb( 220, 220, 0 ) );
            }

            return new SolidColorBrush( Color.FromRgb( 220, 220, 220 ) );
        }

        public object ConvertBack( object value,
                                   Type targetType,
                                   object parameter,
                                   System.Globalization.CultureInfo culture )
        {
            // ConvertBack ignores its input and always returns the default light gray brush.
            return new SolidColorBrush( Color.FromRgb( 220, 220, 220 ) );
        }

        #endregion
    }
}
