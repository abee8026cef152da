/*
 * Turns a binding's ConverterParameter into localized text. The converter takes a language
 * provider from the IoC container when it is constructed, and each Convert call passes a
 * MultiLangKey parameter to that provider. The bound value itself plays no part in the result.
 */
using System;
using System.Windows.Data;
using System.Xaml;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;

namespace ColorAnalyseCommonSchemas.App.Views
{
    using System;
    using System.Windows.Data;
    using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
    using ColorAnalyseCommonSchemas.IoCContainerNS;

    /// <summary> 
    /// Конвертер, выводящий текст на текущем языке приложения по ключу из параметра.
    /// </summary> 
    internal sealed class MultiLangKeyConverter : IValueConverter
    {
        private readonly IMultilangProvider lm;
        public MultiLangKeyConverter()
        {
            // The provider is resolved once per converter instance, so every Convert on this
            // instance reads text through the same provider.
            this.lm = IoCContainer.ResolveMain<IMultilangProvider>();
        }

        public object Convert(object value, Type targetType, object paramet, System.Globalization.CultureInfo culture)
        {
            if (paramet is null)
                return null;

            MultiLangKey key;
            // A null parameter and a parameter of any other type both return null instead of
            // throwing, so the target simply shows nothing.
            if (paramet is MultiLangKey mlk)
            {
                key = mlk;
            }
            else
            {
                return null;
            }
            return lm.GetText(key);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
