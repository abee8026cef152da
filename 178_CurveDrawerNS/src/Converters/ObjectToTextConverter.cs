/*
 * Turns any bound object into label text for WPF bindings. It uses one TooltipBuilder per
 * converter instance. Null becomes an empty string, and conversion back is not implemented.
 */
using System;
using System.Windows.Data;
using CurveDrawerNS;

namespace Converters
{
    internal class ObjectToTextConverter : IValueConverter
    {
        private readonly TooltipBuilder labelBuilder;

        public ObjectToTextConverter()
        {
            // The builder is created once and reused for every Convert call on this instance.
            labelBuilder = new TooltipBuilder();
        }

        public object Convert(object value, System.Type type, object extraValue,
            System.Globalization.CultureInfo cultureInfo)
        {
            // Null never reaches BuildLabel; it maps straight to an empty string.
            object result = value == null ? string.Empty : labelBuilder.BuildLabel(value);
            return result;
        }

        public object ConvertBack(object value, System.Type type,
            object extraValue, System.Globalization.CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }
}
