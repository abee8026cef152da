using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Converters
{
 sealed class EnumMatchConverter : IValueConverter
 {
  /// <summary>
  /// Returns whether the bound enum value equals the member named in the parameter. A null value
  /// throws on GetType, and an undefined value or a missing parameter yields UnsetValue.
  /// </summary>
  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
   var name = parameter as string;
   if (name == null) return DependencyProperty.UnsetValue;
   if (!Enum.IsDefined(value.GetType(), value)) return DependencyProperty.UnsetValue;
   return Enum.Parse(value.GetType(), name).Equals(value);
  }

  /// <summary>
  /// Used by radio buttons: a checked button writes the named member; an unchecked button writes
  /// nothing.
  /// </summary>
  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
  {
   var name = parameter as string;
   if (!true.Equals(value)) return Binding.DoNothing;
   if (name == null) return DependencyProperty.UnsetValue;
   return Enum.Parse(targetType, name);
  }
 }
}
