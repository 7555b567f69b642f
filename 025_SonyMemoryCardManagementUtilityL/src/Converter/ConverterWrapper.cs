/*
 * Builds a value converter by passing both directions to an inner converter that a subclass
 * supplies, so combined converters need no empty method bodies.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Sony.MemoryCardManagementUtility.Lib.Converter
{
    //コンバーターを組み合わせる場合はConvert内で使わない処理を空実装ではなくこのクラスを継承して作成する。
    public abstract class  ConverterWrapper : IValueConverter
    {
        private IValueConverter Converter;

        protected abstract IValueConverter GetConverter();


        public ConverterWrapper()
        {
            // GetConverter is a virtual call made from the base constructor, so it runs before the
            // subclass constructor body and cannot rely on fields that body sets.
            this.Converter = GetConverter();
       
        }
        public object Convert(object value, Type targetType, object param, CultureInfo culture)
        {
            // With no inner converter, both directions return the value unchanged.
            if (this.Converter != null)
                return Converter.Convert(value, targetType, param, culture);
            return value;
        }

        public object ConvertBack(object value, Type targetType, object param, CultureInfo culture)
        {
            if (this.Converter != null)
                return Converter.ConvertBack(value, targetType, param, culture);
            return value;
        }

    }
}
