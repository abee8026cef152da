using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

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
