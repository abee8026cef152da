// Stand-in for the host (Revit API): a material element with its colour and surface patterns.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Material : Element
    {
        public ElementId AppearanceAssetId { get; set; } = ElementId.InvalidElementId;

        public Color Color { get; set; }

        public Color CutBackgroundPatternColor { get; set; }
        public ElementId CutBackgroundPatternId { get; set; } = ElementId.InvalidElementId;
        public Color CutForegroundPatternColor { get; set; }
        public ElementId CutForegroundPatternId { get; set; } = ElementId.InvalidElementId;

        /// <summary>Adds a material of the given name to the document.</summary>
        public static ElementId Create(Document document, string name)
        {
            if (!document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            if (document.Elements.OfType<Material>().Any(m => m.Name == name))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The name is already in use.");
            return document.AddElement(new Material { Name = name, Color = new Color(127, 127, 127) }).Id;
        }
        public Color SurfaceBackgroundPatternColor { get; set; }
        public ElementId SurfaceBackgroundPatternId { get; set; } = ElementId.InvalidElementId;
        public Color SurfaceForegroundPatternColor { get; set; }
        public ElementId SurfaceForegroundPatternId { get; set; } = ElementId.InvalidElementId;

        /// <summary>The older host's name of the surface foreground pattern colour.</summary>
        public Color SurfacePatternColor
        {
            get => SurfaceForegroundPatternColor;
            set => SurfaceForegroundPatternColor = value;
        }

        /// <summary>The older host's name of the surface foreground pattern.</summary>
        public ElementId SurfacePatternId
        {
            get => SurfaceForegroundPatternId;
            set => SurfaceForegroundPatternId = value;
        }

        public string MaterialCategory { get; set; } = string.Empty;

        public string MaterialClass { get; set; } = string.Empty;

        /// <summary>The shininess of the shading, 0 to 128.</summary>
        public int Shininess { get; set; } = 64;

        /// <summary>The smoothness of the shading, 0 to 100.</summary>
        public int Smoothness { get; set; } = 50;

        public ElementId StructuralAssetId { get; set; } = ElementId.InvalidElementId;

        public ElementId ThermalAssetId { get; set; } = ElementId.InvalidElementId;

        /// <summary>The transparency of the material's shading, 0 to 100.</summary>
        public int Transparency { get; set; }

        public bool UseRenderAppearanceForShading { get; set; }
    }
}
