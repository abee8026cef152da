// Stand-in for the host (Revit API): one piece of the boundary of a room, area or space.
namespace Autodesk.Revit.DB
{
    public class BoundarySegment
    {
        private readonly Curve _curve;

        public BoundarySegment(Curve curve)
        {
            _curve = curve;
        }

        public Curve GetCurve() => _curve;
    }
}
