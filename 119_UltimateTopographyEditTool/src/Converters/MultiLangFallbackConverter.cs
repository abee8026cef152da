/*
 * Multi-binding converter that shows the localized text for a MultiLangKey in values[0], falling
 * back to values[1] when no key is bound. It passes the result through TextBalancer wrapping only
 * when the converter parameter equals one specific resolved string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;

namespace Converters
{
    internal sealed partial class MultiLangFallbackConverter : IMultiValueConverter
    {
        private readonly ILocalizer _localizer;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var text = Translate(values);
            var mode = parameter as string;
            // Any other parameter, including none, returns the text unwrapped.
            if (mode == null || !mode.Equals(StringResolver.Lookup2(-1193616360)))
            {
                return text;
            }

            return Wrap(text);
        }

        private object Wrap(object text)
        {
            return new TextBalancer().WrapText(text);
        }

        private object Translate(object[] values)
        {
            // A null or non-key first value returns the second binding value unchanged, so the
            // fallback can be any object, not only a string.
            if (values[0] == null)
            {
                return values[1];
            }

            if (!(values[0] is MultiLangKey key))
            {
                return values[1];
            }

            return _localizer.Translate2(key);
        }
    }
}
