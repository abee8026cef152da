// Stand-in for the host (Revit API): an export context of a 2D view: it is handed each element as a node, and the edges drawn.
namespace Autodesk.Revit.DB
{
    public interface IExportContext2D : IExportContext
    {
        RenderNodeAction OnCurve(CurveNode node);

        RenderNodeAction OnElementBegin2D(ElementNode node);

        void OnElementEnd2D(ElementNode node);

        RenderNodeAction OnFaceEdge2D(FaceEdgeNode node);

        RenderNodeAction OnFaceSilhouette2D(FaceSilhouetteNode node);

        void OnLineSegment(LineSegment segment);

        RenderNodeAction OnPolyline(PolylineNode node);

        void OnPolylineSegments(PolylineSegments segments);

        void OnText(TextNode node);
    }
}
