/*
 * Copies a Revit material's colour and its surface foreground and background pattern ids and
 * colours into public fields, read once in the constructor.
 */
using Autodesk.Revit.DB;

namespace MatInform
{
    public class ClMatInform
    {
        public ElementId BackgroundPatternId;
        public Color BackgroundPatternColor;
        public ElementId ForegroundPatternId;
        public Color ForegroundPatternColor;
        public Color Color;
        public ClMatInform(Material mat)
        {
            BackgroundPatternColor = mat.SurfaceBackgroundPatternColor;
            ForegroundPatternColor = mat.SurfaceForegroundPatternColor;
            ForegroundPatternId = mat.SurfaceForegroundPatternId;
            BackgroundPatternId = mat.SurfaceBackgroundPatternId;
            Color = mat.Color;
        }
    }
}
