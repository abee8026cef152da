// Stand-in for the host (Revit API): an export context that also takes the points, curves and texts of a model view.
namespace Autodesk.Revit.DB
{
    public interface IModelExportContext : IExportContext
    {
        RenderNodeAction OnCurve(CurveNode node);

        void OnLineSegment(LineSegment segment);

        RenderNodeAction OnPoint(PointNode node);

        RenderNodeAction OnPolyline(PolylineNode node);

        void OnPolylineSegments(PolylineSegments segments);

        void OnText(TextNode node);
    }
}
