/*
 * Inverts a boolean for one-way WPF bindings: Convert negates the incoming value, and ConvertBack
 * always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Converters
{
    [ValueConversion( typeof( bool ), typeof( bool ) )]
    internal class InvertBoolConverter : IValueConverter
  {
    public InvertBoolConverter()
    {
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Only boolean targets are accepted; any other target type throws before the value is read.
      if (targetType != typeof( bool ))
        throw new InvalidOperationException("The target must be a boolean");

      // The cast assumes the bound value is a boolean.
      return !(bool) value;
    }

    public object ConvertBack( object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture )
    {
      throw new NotSupportedException();
    }
  }
}
