/*
 * Converts colours between Revit, WPF brushes and System.Drawing by copying only the red, green
 * and blue bytes, so any alpha value is dropped.
 */
using Autodesk.Revit.DB;

namespace ML2.NewPickObjectAndOptionsBar.View
{
    public static class ColorConverter
    {
        /// <summary>
        /// Color.FromRgb makes an opaque colour, so the resulting brush is always fully opaque.
        /// </summary>
        public static System.Windows.Media.Brush RevitColorToBrush(Color color)
        {
            System.Windows.Media.Brush brush = new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromRgb(color.Red, color.Green, color.Blue));
            return brush;
        }
        public static Autodesk.Revit.DB.Color BrushToRevitColor(System.Windows.Media.SolidColorBrush brush)
        {
            // The brush's alpha and opacity are ignored.
            Autodesk.Revit.DB.Color color = new Autodesk.Revit.DB.Color(brush.Color.R, brush.Color.G, brush.Color.B);
            return color;
        }
        public static Autodesk.Revit.DB.Color SystemDrawingColorToRevitColor(System.Drawing.Color color)
        {
            // The alpha channel of the System.Drawing colour is discarded.
            Autodesk.Revit.DB.Color revitColor = new Autodesk.Revit.DB.Color(color.R, color.G, color.B);
            return revitColor;
        }
    }
}
