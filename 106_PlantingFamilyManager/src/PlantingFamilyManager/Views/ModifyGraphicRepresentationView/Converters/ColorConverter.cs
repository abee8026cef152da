/*
 * Converts colors between WPF brushes, System.Drawing and Revit by copying the red, green and blue
 * bytes. Alpha is dropped, and the brushes built here are fully opaque.
 */
using Autodesk.Revit.DB;
using System.Windows.Media;
using System.Windows;
using Color = Autodesk.Revit.DB.Color;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Converters
{
    public static class ColorConverter
    {
        public static Brush RevitColorToBrush(Color color)
        {
            Brush brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(color.Red, color.Green, color.Blue));
            return brush;
        }
        /// <summary>
        /// Reads only the brush's Color; for example, a half-transparent red of alpha 128 and RGB
        /// 255,0,0 becomes the Revit color 255,0,0.
        /// </summary>
        public static Color BrushToRevitColor(SolidColorBrush brush)
        {
            Color color = new Color(brush.Color.R, brush.Color.G, brush.Color.B);
            return color;
        }
        public static Color SystemDrawingColorToRevitColor(System.Drawing.Color color)
        {
            Color revitcolor = new Color(color.R, color.G, color.B);
            return revitcolor;
        }
    }
}
