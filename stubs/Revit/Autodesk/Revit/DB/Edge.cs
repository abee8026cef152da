// Stand-in for the host (Revit API): an edge of a face, from one corner to the next.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Edge : GeometryObject
    {
        private readonly XYZ _end;
        private readonly XYZ _start;

        internal Edge(XYZ start, XYZ end)
        {
            _start = start;
            _end = end;
        }

        public Curve AsCurve() => Line.CreateBound(_start, _end);

        public double ApproximateLength => _start.DistanceTo(_end);
    }
}
