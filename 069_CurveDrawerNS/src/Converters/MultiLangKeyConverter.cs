/*
 * Turns a MultiLangKey passed as the binding's converter parameter into localized text, ignoring
 * the bound value; converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CurveDrawerNS.Entities.MultilangManagerNS;

namespace Converters
{
	internal sealed class MultiLangKeyConverter : IValueConverter
	{
		private readonly ILocalizer localizer;

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (parameter == null)
			{
				return null;
			}
			// A missing parameter, or one of another type, yields null rather than throwing.
			if (!(parameter is MultiLangKey key))
			{
				return null;
			}
			return localizer.Translate(key);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
