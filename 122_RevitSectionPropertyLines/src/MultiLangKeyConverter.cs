/*
 * One-way WPF converter that ignores the bound value. It returns the translation of the converter
 * parameter when that parameter is a MultiLangKey, or null otherwise.
 */
using System;
using System.Windows.Data;
using RevitSectionPropertyLines.Entities.MultilangManagerNS;
using RevitSectionPropertyLines.IoC;

internal sealed class MultiLangKeyConverter : IValueConverter
{
    private readonly ILocalizationSource _tranlationMediator;

    /// <summary>
    /// The localization source is resolved from the IoC container at construction, so the container
    /// must be ready before XAML creates this converter.
    /// </summary>
    public MultiLangKeyConverter()
    {
        _tranlationMediator = IoCContainer.MainResolve<ILocalizationSource>();
    }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo
        culture)
    {
        if (parameter == null) return null;

        MultiLangKey parameterConverted;
        if (parameter is MultiLangKey) parameterConverted = (MultiLangKey) parameter;
        else return null;

        return _tranlationMediator.Translate2(parameterConverted);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo
        culture)
    {
        throw new NotSupportedException();
    }
}
