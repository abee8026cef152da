/*
 * Multi-binding variant of the localized-text converter. The first bound value selects the
 * MultiLangKey, and the second value is passed through unchanged when the first is not a key.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS
{
    internal class MethodToValueMultiConverter
        : IMultiValueConverter
    {
        private readonly IMultiLangManager _multiLangManager;

        public MethodToValueMultiConverter()
        {
            _multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
        }


        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: values {MultiLangKey.Message020OperatationCancelled, "x"} return the
            // manager's text for that key, while {null, "x"} return "x". An empty array throws at
            // values[0], and a non-key first value with no second element throws at values[1].
            if (values[0] is not MultiLangKey key)
            {
                return values[1];
            }

            var result = _multiLangManager.GetValue(key);
            return result;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
