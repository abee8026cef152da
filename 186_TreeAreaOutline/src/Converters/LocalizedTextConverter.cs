/*
 * Converts a WPF binding's converter parameter, not its value, into display text: a list of file
 * entries becomes their names, and anything else goes through LocalizationHelper. ConvertBack
 * returns an empty string, so two-way bindings never write back a real value.
 */
using System;
using System.Linq;
using System.Windows.Data;
using TreeAreaOutline;

namespace Converters
{
  using LocalizationHelper = TreeAreaOutline.LocalizationHelper; // inside the namespace: a global LocalizationHelper is in the build too

  internal sealed class LocalizedTextConverter : IValueConverter
  {

    public object Convert(object value, Type targetType, object _parameter, System.Globalization.CultureInfo culture)
    {
      if (_parameter is string v)
      {
        // Each '|'-separated entry keeps its text before the first HapticSeparator, with every
        // ".dat" removed; with S as the separator, "a.datSx|b.datSy" becomes "a|b".
        if (v.Contains(Separator.HapticSeparator))
        {
          string[] files = v.Split('|').Select(x => x.Split(new[] {Separator.HapticSeparator}, StringSplitOptions.None).First()).ToArray();
          string[] type = files.Select(x => x.Replace(".dat", string.Empty)).ToArray();
          return string.Join("|", type);
        }

        else
        {
          if (v.Contains(Separator.DotSeparator))
          {
            // Only the text before the first '^' is used as the key, and its translation is shown
            // upper-cased.
            string str = v.Split('^').First();
            return LocalizationHelper.Localize(str).ToUpperInvariant();
          }

          else 
            return LocalizationHelper.Localize(v);            
        }
      }
      else
        return string.Empty;

    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      object v = string.Empty;
      return v;
    }
  }
}
