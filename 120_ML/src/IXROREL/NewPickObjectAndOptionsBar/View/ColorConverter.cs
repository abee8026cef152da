/*
 * Converts colours between Revit, WPF and System.Drawing by copying only the red, green and blue
 * bytes.
 */
using System.Windows.Media;
    namespace IXROREL.NewPickObjectAndOptionsBar.View
    {
        public static class ColorConverter
        {
            // 将Revit颜色转换为Brush
            public static Brush RevitColorToBrush(Autodesk.Revit.DB.Color color)
            {
                // FromRgb sets full opacity, so the brush is always opaque.
                var brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(color.Red, color.Green, color.Blue));
                return brush;
            }
            // 将SolidColorBrush颜色转换为Revit颜色
            public static Autodesk.Revit.DB.Color BrushToRevitColor(SolidColorBrush brush)
            {
                // The brush's alpha is dropped, so a half-transparent brush gives the same Revit
                // colour as an opaque one.
                var color = new Autodesk.Revit.DB.Color(brush.Color.R,brush.Color.G,brush.Color.B);
                return color;
            }
            // 将System.Drawing颜色转换为Revit颜色
            public static Autodesk.Revit.DB.Color SystemDrawingColorToRevitColor(System.Drawing.Color color)
            {
                var revitColor = new Autodesk.Revit.DB.Color(color.R, color.G, color.B);
                return revitColor;
            }

        }
    }
