/*
 * A 2D export context whose element callback returns whatever the base ExporterInstance's
 * OnElementAction decides for the element id. Face edges and silhouettes always proceed, and
 * element end does nothing.
 */
using Autodesk.Revit.DB;
using DisperseElementsNew.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS;

internal sealed class HostElementExporter : ExporterInstance, IExportContext2D {
    public HostElementExporter( Autodesk.Revit.DB.Document document, ElementFilter filter )
        : base( document, filter ) {
    }

    public RenderNodeAction OnElementBegin2D( ElementNode node ) {
        RenderNodeAction renderNodeAction = OnElementAction( node.ElementId );

        return renderNodeAction;
    }

    public void OnElementEnd2D( ElementNode node ) {
    }

    public RenderNodeAction OnFaceEdge2D( FaceEdgeNode node ) {
        return RenderNodeAction.Proceed;
    }

    public RenderNodeAction OnFaceSilhouette2D( FaceSilhouetteNode node ) {
        return RenderNodeAction.Proceed;
    }
}
