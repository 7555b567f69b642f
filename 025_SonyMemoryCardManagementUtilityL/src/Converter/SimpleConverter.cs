/*
 * One-way binding converter that casts the bound value to T and maps it through an optional
 * delegate; it falls back to a default value when the input is null or when the cast or the
 * mapping throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sony.MemoryCardManagementUtility.Lib.Converter
{
    public class SimpleConverter<T> : IValueConverter
    {
        public delegate object ConvertDelegate(T source);

        public SimpleConverter(ConvertDelegate map = null, object defaultValue = null)
        {
            // Without a default, DependencyProperty.UnsetValue is returned, which WPF treats as no
            // value from the converter.
            this._DefaultValue = (defaultValue ?? DependencyProperty.UnsetValue);
            this._Map = map;
        }

        private object _DefaultValue
        {
            get;
            set;
        }

        private ConvertDelegate _Map
        {
            get;
            set;
        }

        protected virtual object GetDefaultValue()
        {
            return this._DefaultValue;
        }

        protected virtual object Map(T source)
        {
            if (this._Map != null)
            {
                return this._Map(source);
            }
            // With no delegate, the cast value itself is the result.
            return source;
        }

        public object Convert(object value, Type targetType, object param, CultureInfo culture)
        {
            object result = this.GetDefaultValue();
            if (value != null)
            {
                try
                {
                    // A value of another type makes this cast throw; the empty catch swallows that
                    // and any exception from Map, so the default stays as the result.
                    T source = (T)((object)value);
                    result = this.Map(source);
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object param, CultureInfo culture)
        {
            // ConvertBack always throws, so this converter only suits one-way bindings.
            throw new NotImplementedException();
        }
    }
}
