/*
 * Replaces the current culture's currency decimal separator with a dot, returning an empty string
 * for null.
 */
using System.Globalization;

#nullable disable
internal static class NumberTextHelper
{
  public static string NormalizeDecimalSeparator(string text)
  {
    if (text == null)
      return string.Empty;
    char ch = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
    return text.Replace(ch, '.');
  }
}
