// Stand-in for the host (Revit API): the segments of a curve inside a solid.
using System.Collections;
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class SolidCurveIntersection : IEnumerable<Curve>
    {
        private readonly Curve _segment;
        public SolidCurveIntersection(Curve segment)
        {
            _segment = segment;
        }
        public IEnumerator<Curve> GetEnumerator() => ((IEnumerable<Curve>)new[] { _segment }).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
