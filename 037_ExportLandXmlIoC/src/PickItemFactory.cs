using Autodesk.Revit.DB;
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// Makes the pick item of a surface reference.
/// </summary>
internal interface PickItemFactory
{
    PickItem Create(Document document, SurfaceReference surfaceReference);
}
