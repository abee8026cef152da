using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// Writes the chosen surfaces to the export file.
/// </summary>
internal interface ExportWorkerBase
{
    void Export(Document document, MeasurementSettings exportSettings, IList<SurfaceReference> elementsToExport);
}
