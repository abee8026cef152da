/*
 * One-way converter that passes a MultiLangKey from the binding parameter to the localizer; the
 * bound value is ignored.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using EnvExtractSurfaceContours.Entities.MultilangManagerNS;

namespace Converters
{
 sealed class MultiLangKeyConverter : IValueConverter
 {
  private readonly ILocalizer localizer;

  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
   // A missing parameter, or one that is not a key, yields null.
   if (parameter == null) return null;
   if (!(parameter is MultiLangKey key)) return null;
   return localizer.__nc7e7eba31d49f9079f6b792f(key);
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
  {
   // Only one-way bindings are supported.
   throw new NotSupportedException();
  }
 }
}
