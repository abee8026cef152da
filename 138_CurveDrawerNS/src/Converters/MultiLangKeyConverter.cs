/*
 * Supplies three one-way WPF value converters: the first looks up text for a MultiLangKey passed
 * as the binding parameter, the second shows a bound value as enum text, and the third negates a
 * bool. Each ConvertBack throws NotSupportedException, so bindings that use these converters must
 * not write back to the source.
 */
using System;
using CurveDrawerNS.Entities.MultilangManagerNS;

namespace Converters
{
    internal sealed class MultiLangKeyConverter : System.Windows.Data.IValueConverter
    {
        private readonly MultiLangTextSource multiLangTextSource;

        /// <summary>
        /// The bound value is ignored and the text comes only from the converter parameter. A
        /// parameter that is null or is not a MultiLangKey yields null instead of an exception.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            MultiLangKey key;
            bool flag =
                parameter == null ||
                !(parameter is MultiLangKey);
            if (flag)
                return null;

            key = (MultiLangKey)parameter;
            return multiLangTextSource.GetText(key);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    internal sealed class ToStringConverter : System.Windows.Data.IValueConverter
    {
        private readonly MultiLangManager multiLangManager;
        /// <summary>
        /// Each converter instance builds its own MultiLangManager and uses it for every lookup.
        /// </summary>
        public ToStringConverter()
        {
            multiLangManager = new MultiLangManager();
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value maps to an empty string, so GetEnumText is never called with null.
            return value == null ? string.Empty : multiLangManager.GetEnumText(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [System.Windows.Data.ValueConversion(typeof(bool), typeof(bool))]
    internal sealed class BoolInverterConverter : System.Windows.Data.IValueConverter
    {
        public BoolInverterConverter()
        {

        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a bool target is accepted. The cast below also needs value to be a boxed bool,
            // so a null value or a value of another type throws.
            if (targetType != typeof(bool))
                throw new InvalidOperationException(
                    "The target must be a boolean");
            object res = !(bool)value;
            return res;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
