/*
 * A model export context that adds point handling to ExporterInstance and lets the export continue
 * past every point node.
 */
using Autodesk.Revit.DB;
using AlignToSurface.Entities.RevitExporterNS;

internal sealed class ViewExportContext : ExporterInstance, IModelExportContext, IExportContextBase, IExportContext
{
    public ViewExportContext(Document doc, ElementFilter elementFilter)
        : base(doc, elementFilter)
    {
    }

    public RenderNodeAction OnPoint(PointNode node)
    {
        return RenderNodeAction.Proceed;
    }
}
