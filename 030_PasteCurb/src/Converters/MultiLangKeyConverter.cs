/*
 * Turns a MultiLangKey passed as the binding's ConverterParameter into localized text from the
 * service resolved once at construction; the bound value itself is ignored, and conversion runs
 * one way only.
 */
using PasteCurb.Common.MultilangManagerNS;
using System;
using System.Windows.Data;

namespace Converters
{
    internal sealed class MultiLangKeyConverter : IValueConverter
    {
        private readonly IMultiLangService _mlm;

        public MultiLangKeyConverter()
        {
            _mlm = PasteCurb.IoC.IoCContainer.MainResolve<IMultiLangService>();
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A parameter that is not a boxed MultiLangKey, including null, yields null instead of
            // throwing.
            var val = parameter as MultiLangKey?;
            if (val == null)
            {
                return null;
            }

            return _mlm.GetString((MultiLangKey)val);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
