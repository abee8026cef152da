// Stand-in for the host (Revit API): a material element with its colour and surface patterns.
namespace Autodesk.Revit.DB
{
    public class Material : Element
    {
        public Color Color { get; set; }
        public Color SurfaceBackgroundPatternColor { get; set; }
        public ElementId SurfaceBackgroundPatternId { get; set; } = ElementId.InvalidElementId;
        public Color SurfaceForegroundPatternColor { get; set; }
        public ElementId SurfaceForegroundPatternId { get; set; } = ElementId.InvalidElementId;
    }
}
