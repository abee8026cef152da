/*
 * Acts as a 2D export context that defers each element's proceed-or-skip decision to the base
 * OnElementAction, keyed by element id. Face edges and silhouettes always proceed, and element
 * ends do nothing.
 */
using Autodesk.Revit.DB;
using DisperseElementsNew.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS;

sealed class HostElementExporter : ExporterInstance, IExportContext2D
{
    public HostElementExporter(Document doc, ElementFilter filter)
        : base(doc, filter)
    {
    }

    public RenderNodeAction OnElementBegin2D(ElementNode node)
    {
        RenderNodeAction result = OnElementAction(node.ElementId);
        return result;
    }

    public void OnElementEnd2D(ElementNode node)
    {}

    public RenderNodeAction OnFaceEdge2D(FaceEdgeNode node)
    {
        return RenderNodeAction.Proceed;
    }

    public RenderNodeAction OnFaceSilhouette2D(FaceSilhouetteNode node)
    {
        return RenderNodeAction.Proceed;
    }
}
