using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;

namespace PlantingFamilyManager.Entities.EnvParameters
{
    /// <summary>
    /// A form's material as read from the source family: its name, shading values, fill patterns
    /// and assets, so that CommonRevitBL.GetOrCreateMaterial can make the same material in the
    /// new family.
    /// </summary>
    public class EnvMaterial
    {
        public EnvMaterial(Material material)
        {
            Document document = material.Document;
            Name = material.Name;
            Color = material.Color;
            CutBackgroundPatternColor = material.CutBackgroundPatternColor;
            CutForegroundPatternColor = material.CutForegroundPatternColor;
            SurfaceBackgroundPatternColor = material.SurfaceBackgroundPatternColor;
            SurfaceForegroundPatternColor = material.SurfaceForegroundPatternColor;
            MaterialCategory = material.MaterialCategory;
            MaterialClass = material.MaterialClass;
            Smoothness = material.Smoothness;
            Shininess = material.Shininess;
            Transparency = material.Transparency;
            UseRenderAppearanceForShading = material.UseRenderAppearanceForShading;

            if (document?.GetElement(material.CutBackgroundPatternId) is FillPatternElement cutBackground)
            {
                CutBackgroundPattern = cutBackground.GetFillPattern();
                CutBackgroundPatternName = cutBackground.Name;
            }
            if (document?.GetElement(material.CutForegroundPatternId) is FillPatternElement cutForeground)
            {
                CutForegroundPattern = cutForeground.GetFillPattern();
                CutForegroundPatternName = cutForeground.Name;
            }
            if (document?.GetElement(material.SurfaceBackgroundPatternId) is FillPatternElement surfaceBackground)
            {
                SurfaceBackgroundPattern = surfaceBackground.GetFillPattern();
                SurfaceBackgroundPatternName = surfaceBackground.Name;
            }
            if (document?.GetElement(material.SurfaceForegroundPatternId) is FillPatternElement surfaceForeground)
            {
                SurfaceForegroundPattern = surfaceForeground.GetFillPattern();
                SurfaceForegroundPatternName = surfaceForeground.Name;
            }
            if (document?.GetElement(material.AppearanceAssetId) is AppearanceAssetElement appearance)
            {
                AppearanceAsset = appearance.GetRenderingAsset();
                AppearanceAssetName = appearance.Name;
            }
            if (document?.GetElement(material.StructuralAssetId) is PropertySetElement structural)
            {
                StructuralAsset = structural.GetStructuralAsset();
                StructuralAssetName = structural.Name;
            }
            if (document?.GetElement(material.ThermalAssetId) is PropertySetElement thermal)
            {
                ThermalAsset = thermal.GetThermalAsset();
                ThermalAssetName = thermal.Name;
            }
        }

        public string Name { get; set; }
        public Color Color { get; set; }
        public Color CutBackgroundPatternColor { get; set; }
        public Color CutForegroundPatternColor { get; set; }
        public Color SurfaceBackgroundPatternColor { get; set; }
        public Color SurfaceForegroundPatternColor { get; set; }
        public string MaterialCategory { get; set; }
        public string MaterialClass { get; set; }
        public int Smoothness { get; set; }
        public int Shininess { get; set; }
        public int Transparency { get; set; }
        public bool UseRenderAppearanceForShading { get; set; }
        public FillPattern CutBackgroundPattern { get; set; }
        public string CutBackgroundPatternName { get; set; }
        public FillPattern CutForegroundPattern { get; set; }
        public string CutForegroundPatternName { get; set; }
        public FillPattern SurfaceBackgroundPattern { get; set; }
        public string SurfaceBackgroundPatternName { get; set; }
        public FillPattern SurfaceForegroundPattern { get; set; }
        public string SurfaceForegroundPatternName { get; set; }
        public Asset AppearanceAsset { get; set; }
        public string AppearanceAssetName { get; set; }
        public StructuralAsset StructuralAsset { get; set; }
        public string StructuralAssetName { get; set; }
        public ThermalAsset ThermalAsset { get; set; }
        public string ThermalAssetName { get; set; }
    }
}
