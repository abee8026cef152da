/*
 * A 2D export context that lets the base class decide, by element id, how each element is handled,
 * and always proceeds into face edges and silhouettes; element end needs no action.
 */
using AlignToSurface.Entities.Common;
using AlignToSurface.Entities.RevitExporterNS;
using Autodesk.Revit.DB;

internal sealed class TwoDExportContext : ExporterInstance, IExportContext2D
{
    public TwoDExportContext(Document doc, ElementFilter filter) : base(doc, filter)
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
