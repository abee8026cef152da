namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;

/// <summary>
/// Makes the pick items of the picked surfaces: previewable floor or topography surfaces.
/// </summary>
internal sealed class EmptyExportConfig : PickItemFactory
{
    public PickItem Create(Document document, SurfaceReference surfaceReference) => new FloorElement(document, surfaceReference);
}
