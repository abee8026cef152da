/*
 * WPF converter that collapses an element when the bound value is null and shows it otherwise;
 * converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Drawing.Imaging;
using System.Globalization;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Windows;

namespace Converters2
{
	sealed class NullToVisibilityConverter : IValueConverter
	{

		public object Convert(object value, Type targetType,
			object parameter, CultureInfo culture)
		{
			// Collapsed rather than Hidden, so a null value also frees the element's layout space.
			if (value == null)
				return Visibility.Collapsed;
			else
				return Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType,
			object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
