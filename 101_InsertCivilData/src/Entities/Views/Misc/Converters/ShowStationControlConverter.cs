/*
 * Shows the station control for every CivilElementType except Roadway. A null value counts as
 * visible.
 */
using System;
using System.Windows.Data;
using InsertCivilData.Common;

namespace InsertCivilData.Entities.Views.Misc.Converters;

internal class ShowStationControlConverter : IValueConverter
{
  public ShowStationControlConverter()
  {
  }

  public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
  {
    if (value == null)
      return true;
    // The value must be a boxed CivilElementType for this unboxing cast.
    return !((CivilElementType)value).Equals((object) CivilElementType.Roadway);
  }

  public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
  {
    // Always returns Roadway, whatever value comes back.
    return CivilElementType.Roadway;
  }
}
