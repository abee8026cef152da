// Stand-in for the host (Revit API): a material element with its colour and surface patterns.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Material : Element
    {
        public ElementId AppearanceAssetId { get; set; } = ElementId.InvalidElementId;

        public Color Color { get; set; }

        /// <summary>A new material of the name; the name must be free.</summary>
        public static ElementId Create(Document document, string name)
        {
            if (document.Elements.OfType<Material>().Any(m => m.Name == name))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A material named " + name + " already exists.");
            return document.AddElement(new Material { Name = name }).Id;
        }

        public Color SurfaceBackgroundPatternColor { get; set; }
        public ElementId SurfaceBackgroundPatternId { get; set; } = ElementId.InvalidElementId;
        public Color SurfaceForegroundPatternColor { get; set; }
        public ElementId SurfaceForegroundPatternId { get; set; } = ElementId.InvalidElementId;
    }
}
