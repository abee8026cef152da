/*
 * WPF value converter that ignores the bound value and returns the localized text for the
 * MultiLangKey passed as the converter parameter.
 */
namespace TestExtractingScetchLines.Common.MultilangManagerNS
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    class MethodToValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                return null;
            }

            // Any parameter that is not a MultiLangKey yields null, so the target gets no text
            // instead of an error.
            if (!(parameter is MultiLangKey multiLangKey))
            {
                return null;
            }

            return MultiLangManager.GetValue(multiLangKey);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
