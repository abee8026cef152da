/*
 * Formats any bound object as display text through a panel presenter, for one-way bindings only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Converters
{
	internal sealed class ObjectToStringConverter : IValueConverter
	{
		private readonly PanelPresenter presenter;

		/// <summary>
		/// Each converter instance creates its own presenter.
		/// </summary>
		public ObjectToStringConverter()
		{
			presenter = new PanelPresenter();
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null maps to an empty string, so the presenter is never called with null.
			if (value == null)
			{
				return string.Empty;
			}
			return presenter.GetDisplayText(value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
