// Stand-in for the host (Revit API): the result of a detailed curve intersection.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CurveIntersectResult
    {
        private readonly List<CurveOverlapPoint> _overlaps;

        public CurveIntersectResult(SetComparisonResult result, IEnumerable<CurveOverlapPoint> overlaps)
        {
            Result = result;
            _overlaps = overlaps.ToList();
        }

        public IList<CurveOverlapPoint> GetOverlaps() => _overlaps.ToList();

        public SetComparisonResult Result { get; }
    }
}
