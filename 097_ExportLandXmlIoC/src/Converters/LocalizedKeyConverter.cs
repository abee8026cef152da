/*
 * Turns a MultiLangKey given as the binding's converter parameter into text from the localizer;
 * the bound value itself is ignored, and a missing or non-key parameter yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ExportLandXmlIoC.Entities.MultilangManagerNS;

namespace Converters
{
    internal sealed partial class LocalizedKeyConverter : IValueConverter
    {
        private readonly ILocalizer _multiLanProvider;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null) return null;

            MultiLangKey multiLangKey;

            // Only a MultiLangKey object is accepted; a string holding a key's name gives null and
            // is not parsed.
            if (parameter is MultiLangKey key)
            {
                multiLangKey = key;
            }
            else
            {
                return null;
            }

            return _multiLanProvider.GetText(multiLangKey);
        }
    }
}
