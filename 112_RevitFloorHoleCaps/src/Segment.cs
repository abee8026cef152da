using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// One edge of a loop for the overlap search: its curve, the line between its ends (its direction) and its box. Edges of
    /// the same loop are equal: the search looks for crossings between loops, not for the corners where a loop's own edges meet.
    /// </summary>
    internal sealed class Segment
    {
        private readonly Curve _curve;
        private readonly int _loopIndex;

        public Segment(Curve curve, int loopIndex)
        {
            _curve = curve;
            _loopIndex = loopIndex;
            MinLine = Line.CreateBound(curve.GetEndPoint(0), curve.GetEndPoint(1));
        }

        public override bool Equals(object obj) => obj is Segment other && other._loopIndex == _loopIndex;

        public override int GetHashCode() => _loopIndex;

        public Line MinLine { get; }

        public Curve GetCurve() => _curve;

        public RTree.Rectangle GetRnTreeNode()
        {
            IList<XYZ> points = _curve.Tessellate();
            return new RTree.Rectangle((float)points.Min(p => p.X), (float)points.Min(p => p.Y), (float)points.Max(p => p.X),
                (float)points.Max(p => p.Y), (float)points.Min(p => p.Z), (float)points.Max(p => p.Z));
        }
    }
}
