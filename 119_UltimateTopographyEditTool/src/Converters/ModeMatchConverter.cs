/*
 * Multi-binding converter that reports whether a bound enum value equals the member named by a
 * second bound string. Going back, it parses the name of the stored MainMode into the first
 * target's enum type. SetMode supplies the mode that ConvertBack returns; until it is called, the
 * field holds MainMode's default.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace Converters
{
    internal sealed class ModeMatchConverter : IMultiValueConverter
    {
        private MainMode _mode;

        public MainMode GetMode()
        {
            return _mode;
        }

        public void SetMode(MainMode mode)
        {
            _mode = mode;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[1] carries the member name; a null or non-string value yields UnsetValue, so
            // the binding uses its fallback.
            var name = values[1] as string;
            if (name == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // Only defined members of an enum get through; for example, an enum value cast from a
            // number with no matching member gives UnsetValue instead of a comparison.
            if (!(values[0] is Enum) || !Enum.IsDefined(values[0].GetType(), values[0]))
            {
                return DependencyProperty.UnsetValue;
            }

            // The name is parsed against the bound value's own enum type, so the result is true
            // only when the named member and values[0] are the same member.
            return Enum.Parse(values[0].GetType(), name).Equals(values[0]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The mapping goes by name, not numeric value: the target enum needs a member whose
            // name equals the stored mode's name.
            return new object[] { Enum.Parse(targetTypes[0], GetMode().ToString()) };
        }
    }
}
