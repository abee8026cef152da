// Stand-in for the host (Revit API): a node that an export hands its context, holding the polyline being drawn (the stand-in export hands none of this kind).
namespace Autodesk.Revit.DB
{
    public class PolylineNode
    {
        private readonly PolyLine _polyline;

        public PolylineNode() { }

        public PolylineNode(PolyLine polyline) => _polyline = polyline;

        public PolyLine GetPolyline() => _polyline;
    }
}
