// Stand-in for the host (Revit API): the export utilities: trimmed wall curves, solid comparison, project guids.
namespace Autodesk.Revit.DB.IFC
{
    public static class ExporterIFCUtils
    {
    }
}
