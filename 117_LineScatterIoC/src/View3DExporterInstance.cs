using Autodesk.Revit.DB;

internal sealed class View3DExporterInstance : LineScatterIoC.Entities.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS.ExporterInstance, IModelExportContext
{
    public View3DExporterInstance(Document _document, ElementFilter _filter) : base(_document, _filter)
    {
    }

    public RenderNodeAction OnPoint(PointNode _node)
    {
        // Points are ignored by this exporter; returning Proceed lets traversal go on.
        return RenderNodeAction.Proceed;
    }
}
