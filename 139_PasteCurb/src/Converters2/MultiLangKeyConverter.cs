/*
 * WPF one-way value converter that turns a MultiLangKey, passed as the binding's
 * ConverterParameter, into translated text. The bound value itself is ignored, and the
 * localisation service is resolved from the container once per converter instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.IoC;

namespace Converters2
{
    internal sealed class MultiLangKeyConverter : IValueConverter
    {
        private readonly ILocalizationService _multiLanService;

        public MultiLangKeyConverter()
        {
            _multiLanService = IoCContainer.MainResolve<ILocalizationService>();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null parameter, or any parameter that is not a MultiLangKey, yields null rather
            // than throwing, so the target simply shows nothing.
            if (parameter == null)
            {
                return null;
            }

            if (!(parameter is MultiLangKey multiLang))
            {
                return null;
            }

            return _multiLanService.Translate2(multiLang);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the source-to-target direction is supported.
            throw new NotSupportedException();
        }
    }
}
