// Stand-in for the host (Revit API): the segments of a curve inside a solid.
using System.Collections;
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class SolidCurveIntersection : IEnumerable<Curve>
    {
        private readonly IList<Curve> _segments;
        public SolidCurveIntersection(IList<Curve> segments)
        {
            _segments = segments;
        }
        public Curve GetCurveSegment(int index) => _segments[index];
        public IEnumerator<Curve> GetEnumerator() => _segments.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public int SegmentCount => _segments.Count;
    }
}
