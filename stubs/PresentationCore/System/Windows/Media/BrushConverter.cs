// Stand-in for WPF's PresentationCore under Mono: makes a brush of one colour from its hex text, as ColorConverter reads it.
using System.ComponentModel;
using System.Globalization;

namespace System.Windows.Media
{
    public sealed class BrushConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
            new SolidColorBrush((Color)ColorConverter.ConvertFromString((string)value));
    }
}
