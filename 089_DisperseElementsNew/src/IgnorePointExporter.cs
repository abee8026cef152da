/*
 * A model export context built on ExporterInstance whose only added behavior is point handling:
 * OnPoint returns Proceed for every point node, so the export carries on past points.
 */
using Autodesk.Revit.DB;
using DisperseElementsNew.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS;

internal sealed class IgnorePointExporter : ExporterInstance, IModelExportContext
{
    public IgnorePointExporter(Autodesk.Revit.DB.Document document, ElementFilter filter) : base(document, filter)
    {
    }


    public RenderNodeAction OnPoint(PointNode node)
    {
        return RenderNodeAction.Proceed;
    }
}
