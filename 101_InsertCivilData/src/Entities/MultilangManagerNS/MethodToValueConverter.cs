/*
 * WPF value converter that turns the binding's ConverterParameter, not the bound value, into
 * localized text. A parameter that is null or not a MultiLangKey gives null. Converting back never
 * updates the source.
 */
using System;
using System.Globalization;
using Unity;
using IoCContainer = InsertCivilData.IoC.IoCContainer;
using Binding = System.Windows.Data.Binding;

namespace InsertCivilData.Entities.MultilangManagerNS
{
    class MethodToValueConverter : System.Windows.Data.IValueConverter
    {
        private readonly IMultiLangManager _multiLangManager;

        public MethodToValueConverter()
        {
            // The language manager is resolved once per converter instance, when the converter is
            // created.
            _multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(parameter == null)
            {
                return null;
            }

            MultiLangKey languageKey;

            if(parameter is MultiLangKey)
            {
                languageKey = (MultiLangKey)parameter;
            }
            else
            {
                return null;
            }

            return _multiLangManager.GetValue(languageKey);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing tells WPF to leave the source value unchanged.
            return Binding.DoNothing;
        }
    }
}
