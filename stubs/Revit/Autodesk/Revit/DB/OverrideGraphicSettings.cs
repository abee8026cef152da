// Stand-in for the host (Revit API): the graphic overrides of an element in a view; the setters store their values.
namespace Autodesk.Revit.DB
{
    public class OverrideGraphicSettings
    {
        public OverrideGraphicSettings() { }

        public OverrideGraphicSettings(OverrideGraphicSettings other)
        {
            CutForegroundPatternColor = other.CutForegroundPatternColor;
            CutForegroundPatternId = other.CutForegroundPatternId;
            Halftone = other.Halftone;
            ProjectionLineColor = other.ProjectionLineColor;
            ProjectionLinePatternId = other.ProjectionLinePatternId;
            ProjectionLineWeight = other.ProjectionLineWeight;
            SurfaceBackgroundPatternColor = other.SurfaceBackgroundPatternColor;
            SurfaceBackgroundPatternId = other.SurfaceBackgroundPatternId;
            SurfaceForegroundPatternColor = other.SurfaceForegroundPatternColor;
            SurfaceForegroundPatternId = other.SurfaceForegroundPatternId;
            CutBackgroundPatternColor = other.CutBackgroundPatternColor;
            CutBackgroundPatternId = other.CutBackgroundPatternId;
            IsCutBackgroundPatternVisible = other.IsCutBackgroundPatternVisible;
            IsCutForegroundPatternVisible = other.IsCutForegroundPatternVisible;
            IsSurfaceBackgroundPatternVisible = other.IsSurfaceBackgroundPatternVisible;
            IsSurfaceForegroundPatternVisible = other.IsSurfaceForegroundPatternVisible;
            Transparency = other.Transparency;
        }

        public Color CutForegroundPatternColor { get; private set; } = Color.InvalidColorValue;

        public ElementId CutForegroundPatternId { get; private set; } = ElementId.InvalidElementId;

        public bool Halftone { get; private set; }

        public bool IsValidObject => true;

        public Color ProjectionLineColor { get; private set; } = Color.InvalidColorValue;

        public ElementId ProjectionLinePatternId { get; private set; } = ElementId.InvalidElementId;

        public int ProjectionLineWeight { get; private set; } = -1;

        public OverrideGraphicSettings SetCutForegroundPatternColor(Color color) { CutForegroundPatternColor = color; return this; }

        public OverrideGraphicSettings SetCutForegroundPatternId(ElementId patternId) { CutForegroundPatternId = patternId; return this; }

        public OverrideGraphicSettings SetHalftone(bool halftone) { Halftone = halftone; return this; }

        public OverrideGraphicSettings SetProjectionLineColor(Color color) { ProjectionLineColor = color; return this; }

        public Color CutLineColor { get; private set; } = Color.InvalidColorValue;

        public int CutLineWeight { get; private set; } = -1;

        public ElementId CutLinePatternId { get; private set; } = ElementId.InvalidElementId;

        public OverrideGraphicSettings SetCutLineColor(Color color) { CutLineColor = color; return this; }

        public OverrideGraphicSettings SetCutLineWeight(int weight) { CutLineWeight = weight; return this; }

        public OverrideGraphicSettings SetCutLinePatternId(ElementId patternId) { CutLinePatternId = patternId; return this; }

        public OverrideGraphicSettings SetProjectionLinePatternId(ElementId patternId) { ProjectionLinePatternId = patternId; return this; }

        public OverrideGraphicSettings SetProjectionLineWeight(int weight) { ProjectionLineWeight = weight; return this; }

        public OverrideGraphicSettings SetSurfaceBackgroundPatternColor(Color color) { SurfaceBackgroundPatternColor = color; return this; }

        public OverrideGraphicSettings SetSurfaceBackgroundPatternId(ElementId patternId) { SurfaceBackgroundPatternId = patternId; return this; }

        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color color) { SurfaceForegroundPatternColor = color; return this; }

        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId patternId) { SurfaceForegroundPatternId = patternId; return this; }

        public OverrideGraphicSettings SetSurfaceTransparency(int transparency) { Transparency = transparency; return this; }

        public Color SurfaceBackgroundPatternColor { get; private set; } = Color.InvalidColorValue;

        public ElementId SurfaceBackgroundPatternId { get; private set; } = ElementId.InvalidElementId;

        public Color SurfaceForegroundPatternColor { get; private set; } = Color.InvalidColorValue;

        public ElementId SurfaceForegroundPatternId { get; private set; } = ElementId.InvalidElementId;

        public int Transparency { get; private set; }

        public Color CutBackgroundPatternColor { get; private set; } = Color.InvalidColorValue;

        public ElementId CutBackgroundPatternId { get; private set; } = ElementId.InvalidElementId;

        public bool IsCutBackgroundPatternVisible { get; private set; } = true;

        public bool IsCutForegroundPatternVisible { get; private set; } = true;

        public bool IsSurfaceBackgroundPatternVisible { get; private set; } = true;

        public bool IsSurfaceForegroundPatternVisible { get; private set; } = true;

        public OverrideGraphicSettings SetCutBackgroundPatternColor(Color color) { CutBackgroundPatternColor = color; return this; }

        public OverrideGraphicSettings SetCutBackgroundPatternId(ElementId patternId) { CutBackgroundPatternId = patternId; return this; }

        public OverrideGraphicSettings SetCutBackgroundPatternVisible(bool visible) { IsCutBackgroundPatternVisible = visible; return this; }

        public OverrideGraphicSettings SetCutForegroundPatternVisible(bool visible) { IsCutForegroundPatternVisible = visible; return this; }

        public OverrideGraphicSettings SetSurfaceBackgroundPatternVisible(bool visible) { IsSurfaceBackgroundPatternVisible = visible; return this; }

        public OverrideGraphicSettings SetSurfaceForegroundPatternVisible(bool visible) { IsSurfaceForegroundPatternVisible = visible; return this; }
    }
}
