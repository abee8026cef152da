/*
 * A Revit 2D export context that hands each element's begin event to the base exporter's
 * OnElementAction, using the element id. It lets face edges and silhouettes proceed and does
 * nothing at element end.
 */
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitExporterNS;

internal sealed class ColorExportContext : ExporterInstance, IExportContext2D
{
    public ColorExportContext(Document doc, ElementFilter elementFilter) : base(doc, elementFilter)
    {
    }

    public RenderNodeAction OnElementBegin2D(ElementNode node)
    {
        return OnElementAction(node.ElementId);
    }

    public void OnElementEnd2D(ElementNode node)
    {
    }

    public RenderNodeAction OnFaceEdge2D(FaceEdgeNode node)
    {
        return RenderNodeAction.Proceed;
    }

    public RenderNodeAction OnFaceSilhouette2D(FaceSilhouetteNode node)
    {
        return RenderNodeAction.Proceed;
    }
}
