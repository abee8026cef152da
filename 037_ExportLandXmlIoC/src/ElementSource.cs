using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// The pick items of the current document, one per surface reference.
/// </summary>
internal interface ElementSource
{
    PickItem GetOrCreate(Reference reference);

    PickItem GetOrCreateWithFace(Reference reference, FloorFace floorFace);

    void Initialize(Document document);

    IList<PickItem> GetAll();
}
