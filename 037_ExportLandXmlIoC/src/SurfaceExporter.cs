using System.Collections.Generic;
using Autodesk.Revit.DB;
using ExportLandXmlIoC.Entities.LandXmlExporterNS;
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// Adds what the linked references give to the LandXML document.
/// </summary>
internal interface SurfaceExporter
{
    void ExportAlignments(Document argDocument, LandXML argLandXm, IList<SurfaceReference> argExcavatedRevitAlignments, MeasurementSettings argExportOptions);
}
