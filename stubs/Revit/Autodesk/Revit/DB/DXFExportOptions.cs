// Stand-in for the host (Revit API): the settings of a DXF export (Document.Export writes the views' curves as lines).
namespace Autodesk.Revit.DB
{
    public class DXFExportOptions
    {
        public ExportColorMode Colors { get; set; }

        public bool ExportingAreas { get; set; }

        public ACADVersion FileVersion { get; set; }

        public bool SharedCoords { get; set; }

        public ExportUnit TargetUnit { get; set; }

        public bool HideReferencePlane { get; set; }

        public bool HideScopeBox { get; set; }

        public bool PreserveCoincidentLines { get; set; }

        public bool HideUnreferenceViewTags { get; set; }

        public LineScaling LineScaling { get; set; }

        public PropOverrideMode PropOverrides { get; set; }

        public TextTreatment TextTreatment { get; set; }

        public bool UseHatchBackgroundColor { get; set; }

        public SolidGeometry ExportOfSolids { get; set; }

        public ACAObjectPreference ACAPreference { get; set; }

        public bool MarkNonplotLayers { get; set; }
    }
}
