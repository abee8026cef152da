/*
 * Turns an EnvParameterType into a localized display label for a multi-binding.
 */
using ImportList.Common;
using System;
using System.Windows.Data;

namespace ImportList.UI.Converters;

public class ParameterTypeConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // At least two values are required, although only the first is read.
        if (values == null || values.Length < 2)
            return null;

        if (values[0] is EnvParameterType paramtype)
        {
            string paramTypeString;
            switch (paramtype)
            {
                // Each known category gets the localized string whose key StringLookup returns for
                // that category.
                case EnvParameterType.None:
                    paramTypeString = LocalizationStrings.GetString(StringLookup.Get(98260415));
                    break;
                case EnvParameterType.CoordinateParameter:
                    paramTypeString = LocalizationStrings.GetString(StringLookup.Get(98261503));
                    break;
                case EnvParameterType.InstanceParameter:
                    paramTypeString = LocalizationStrings.GetString(StringLookup.Get(98261168));
                    break;
                case EnvParameterType.TypeParameter:
                    paramTypeString = LocalizationStrings.GetString(StringLookup.Get(98260310));
                    break;
                default:
                    // An enum value outside the four listed cases shows as an empty string.
                    paramTypeString = string.Empty;
                    break;
            }
            return paramTypeString;
        }
        else
        {
            // Non-enum values, including null, pass through unchanged.
            return values[0];
        }

    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        // Converting back returns null.
        return null;
    }
}
