/*
 * Multi-binding version of the single-value converter, in which values[1] is treated as an
 * optional MultiLangKey. When it holds a key, the text from the IoC-resolved manager becomes the
 * result. Otherwise values[0] passes through unchanged, so the binding falls back to its first
 * value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS
{
    class MethodToValueMultiConverter : IMultiValueConverter
    {
        private readonly IMultiLangManager _multiLangManager;

        public MethodToValueMultiConverter()
        {
            _multiLangManager = IoC.IoCContainer.ResolveMain<IMultiLangManager>();
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // At least two bound values are expected; with fewer, this index throws
            // IndexOutOfRangeException before any fallback is reached.
            if (values[1] == null)
            {
                return values[0];
            }
            MultiLangKey key;
            if (values[1] is MultiLangKey proceed)
            {
                key = proceed;
            }
            else
            {
                return values[0];
            }

            return _multiLangManager.GetValue(key);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
