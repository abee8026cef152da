/*
 * Converts colors between Revit's Color, WPF brushes and System.Drawing colors by copying the red,
 * green and blue bytes; alpha is not carried into Revit colors.
 */
using Autodesk.Revit.DB;
using System.Windows.Media;
using Color = Autodesk.Revit.DB.Color;

namespace IXROREL.NewPickObjectAndOptionsBar.View
{
    public static class ColorConverter
    {
        public static Brush RevitColorToBrush(Color color)
        {
            // FromRgb makes the brush fully opaque.
            Brush brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(color.Red, color.Green, color.Blue));
            return brush;
        }
        public static Color BrushToRevitColor(SolidColorBrush brush)
        {
            Color color = new Color(brush.Color.R, brush.Color.G, brush.Color.B);
            return color;
        }
        public static Color SystemDrawingColorToRevitColor(System.Drawing.Color color)
        {
            return new Color(color.R, color.G, color.B);
        }
    }
}
