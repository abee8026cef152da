/*
 * Inverts a boolean for one-way WPF bindings; converting back is not supported and throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Converters
{
	[ValueConversion(typeof(bool), typeof(bool))]
	internal sealed class BooleanNegationConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only bool targets are accepted; any other target type throws before the value is
			// read.
			if (targetType != typeof(bool))
			{
				throw new InvalidOperationException("Invalid target type.");
			}
			return !(bool)value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
