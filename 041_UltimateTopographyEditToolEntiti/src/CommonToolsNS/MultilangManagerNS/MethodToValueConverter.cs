/*
 * Lets WPF bindings show localized text. The converter reads a MultiLangKey from the binding's
 * ConverterParameter and returns the manager's text for it, ignoring the bound value, and converts
 * one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS
{
    internal class MethodToValueConverter
        : IValueConverter
    {
        private readonly IMultiLangManager _multiLangManager;

        /// <summary>
        /// The manager is resolved once per converter instance, so the IoC container must already
        /// hold it when the XAML that creates the converter loads.
        /// </summary>
        public MethodToValueConverter()
        {
            _multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
        }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing parameter, or one of another type, returns null, so the target shows
            // nothing instead of throwing.
            if (parameter is not MultiLangKey key)
            {
                return default;
            }

            var result = _multiLangManager.GetValue(key);
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any binding that tries to write back through this converter gets this exception.
            throw new NotSupportedException();
        }

    }
}
