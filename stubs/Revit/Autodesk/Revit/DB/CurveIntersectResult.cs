// Stand-in for the host (Revit API): the result of intersecting two curves, with the points where they meet.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public class CurveIntersectResult
    {
        private readonly IList<CurveOverlapPoint> _overlaps;

        internal CurveIntersectResult(SetComparisonResult result, IList<CurveOverlapPoint> overlaps)
        {
            Result = result;
            _overlaps = overlaps;
        }

        public IList<CurveOverlapPoint> GetOverlaps() => _overlaps;

        public SetComparisonResult Result { get; }
    }
}
