/*
 * WPF value converter that turns a MultiLangKey passed as the binding parameter into translated
 * text through Localizer.Translate2. The bound value is ignored, and conversion works in one
 * direction only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DistanceBetweenPoints.Common.MultilangManagerNS;

namespace Converters;

internal sealed class MultiLangKeyConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (parameter == null)
		{
			return null;
		}
		if (!(parameter is MultiLangKey multiLangKey))
		{
			return null;
		}
		return Localizer.Translate2(multiLangKey);
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
