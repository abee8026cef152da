/*
 * Single-value converter that ignores the bound value and returns the localized text for the
 * MultiLangKey passed as the converter parameter. It returns null when the parameter is missing or
 * of another type.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;

namespace Converters
{
    internal sealed partial class MultiLangKeyConverter : IValueConverter
    {
        private readonly ILocalizer _localizer;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                return null;
            }

            if (!(parameter is MultiLangKey key))
            {
                return null;
            }

            return _localizer.Translate2(key);
        }
    }
}
