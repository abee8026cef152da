// Stand-in for the host (Revit API): the segments of a curve inside a solid.
using System.Collections;
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class SolidCurveIntersection : IEnumerable<Curve>
    {
        private readonly Curve _curve;
        private readonly IList<Curve> _segments;
        public SolidCurveIntersection(IList<Curve> segments)
        {
            _segments = segments;
        }
        /// <summary>Stand-in only: the segments of the curve inside the solid, with the curve they are of.</summary>
        public SolidCurveIntersection(Curve curve, IList<Curve> segments) : this(segments)
        {
            _curve = curve;
        }
        public Curve GetCurveSegment(int index) => _segments[index];
        /// <summary>Where the segment runs along the curve that was intersected: its end points' parameters on that curve (the curve's own parameters).</summary>
        public CurveExtents GetCurveSegmentExtents(int index) => new CurveExtents(_curve.Project(_segments[index].GetEndPoint(0)).Parameter, _curve.Project(_segments[index].GetEndPoint(1)).Parameter);
        public IEnumerator<Curve> GetEnumerator() => _segments.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public int SegmentCount => _segments.Count;
    }
}
