/*
 * Turns a WPF binding's ConverterParameter, not its bound value, into localized text. The
 * localizer is resolved from the container once, when the converter is built. ConvertBack throws
 * NotSupportedException.
 */
using FloorToToposolidConverter.Entities.MultilangManagerNS;
using FloorToToposolidConverter.IoC;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Converters
{
    internal sealed class MultiLangKeyConverter : IValueConverter
    {
        private readonly ILocalizer _localizer;

        public MultiLangKeyConverter()
        {
            _localizer = IoCContainer.MainResolve<ILocalizer>();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
                return null;
            // Any parameter that is not a MultiLangKey yields null instead of text.
            if (!(parameter is MultiLangKey key))
                return null;
            return _localizer.Translate2(key);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
