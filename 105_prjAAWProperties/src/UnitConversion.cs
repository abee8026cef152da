/*
 * Rewrites decimal separators in numeric text and converts millimetres, centimetres and angles.
 * Both separator methods read the current culture's currency decimal separator.
 */
using System;

internal static partial class UnitConversion
{
    public static string NormalizeDecimalSeparator(string stringt)
    {
        char num = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
        // Commas and dots both become the culture's separator. With ',' as separator, "1.5"
        // becomes "1,5", but "1,234.5" becomes "1,234,5".
        stringt = stringt.Replace(',', num).Replace('.', num);
        return stringt;
    }

    public static string ToInvariantDecimal(string stringt)
    {
        if (stringt == null)
        {
            return string.Empty;
        }
        char currencyDecimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
        stringt = stringt.Replace(currencyDecimalSeparator, '.');
        return stringt;
    }

    public static double MillimetersToFeet(this int self)
    {
        // One foot is 304.8 mm, so 3048 gives 10.
        return self / 304.8;
    }

    public static double CentimetersToFeet(this int self)
    {
        // One foot is 30.48 cm, so 61 gives about 2.0013.
        return self / 30.48;
    }

    public static double DegreesToRadians(double val)
    {
        return val * 3.141592653589793 / 180;
    }

    public static double RadiansToDegrees(double val)
    {
        return 180 * val / 3.141592653589793;
    }
}
