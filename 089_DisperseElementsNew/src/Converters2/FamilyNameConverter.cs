/*
 * Converts a bound family name into the icofamily_string of the first family with that exact name
 * in ScatterEventHandler.ViewModel.Families, for WPF bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using Autodesk.Revit.DB;



namespace Converters2
{
	sealed class FamilyNameConverter : IValueConverter
	{
		object IValueConverter.Convert(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			string res = string.Empty;
			if (value is string val)
			{
				if ((ScatterEventHandler.ViewModel?.Families?.Any()).GetValueOrDefault())
				{
					// Returns the empty string for non-string input or when there are no families,
					// but null when families exist and none has this name.
					res = ScatterEventHandler.ViewModel.Families?.Where(x => x.Name == val).Select(x => x.icofamily_string).FirstOrDefault();

				}

			}
			return res;
		}
		// No need to implement converting back on a one-way binding 
		object IValueConverter.ConvertBack(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
