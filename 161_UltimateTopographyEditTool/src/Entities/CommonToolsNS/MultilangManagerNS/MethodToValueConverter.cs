/*
 * Turns a binding's converter parameter into localized text. When the parameter is a MultiLangKey,
 * its value comes from the multi-language manager resolved from the main IoC container at
 * construction; any other parameter gives null. The bound value is ignored, and conversion works
 * in one direction only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS
{
    class MethodToValueConverter : IValueConverter
    {
        private readonly IMultiLangManager _multiLangManager;

        public MethodToValueConverter()
        {
            _multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                return null;
            }

            MultiLangKey key;
            // A null parameter has already returned above, and any other non-key type also yields
            // null, so the target shows nothing.
            if (parameter is MultiLangKey proceed)
            {
                key = proceed;
            }
            else
            {
                return null;
            }

            return _multiLangManager.GetValue(key);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
