/*
 * Turns several bound values into one bool for a MultiBinding, returning true as soon as any value
 * is true and false otherwise, including when no values are passed.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Sony.MemoryCardManagementUtility.ProUI
{
    public class BooleanOrConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targettype, object parameter, CultureInfo culture)
        {
            foreach (var x in values)
            {
                // Each value must be a boxed bool, because a null or any other type, such as an
                // unset binding value, makes this unboxing throw.
                var check = (bool)x;
                if (check)
                {
                    return true;
                }
            }

            return false;
        }

        public object[] ConvertBack(object values, Type[] targettype, object parameter, CultureInfo culture)
        {
            // Conversion runs only from sources to target, so a two-way binding that writes back
            // through this throws.
            throw new NotSupportedException();
        }
    }
}
