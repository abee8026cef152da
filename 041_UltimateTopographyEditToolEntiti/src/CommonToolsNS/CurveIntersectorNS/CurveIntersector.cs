/*
 * Finds points where curves of one set cross curves of another. The second set goes into an R-tree
 * once; each curve of the first set queries it with its bounding rectangle, and only the
 * candidates are passed to Revit's exact curve intersection. Points lying at an end of either
 * curve are discarded.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS.DomainNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CurveIntersectorNS
{
    internal class CurveIntersector : ICurveIntersector
    {
        private readonly IRectangleCreator _rectangleCreator;

        public CurveIntersector(IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }

        public IList<XYZ> GetInterPoints(IList<Curve> firstSet, IList<Curve> secondSet)
        {
            var tree = _rectangleCreator.GetTree(secondSet);
            return firstSet.SelectMany(s => Inetrsect(s, tree)).ToList();
        }

        private IEnumerable<XYZ> Inetrsect(Curve curve, RTree.RTree<Curve> tree)
        {
            var rect = _rectangleCreator.GetRectangle(curve);

            // The rectangle query only narrows candidates; an overlapping rectangle may still give
            // no intersection point.
            return tree.Intersects(rect).SelectMany(s => IntersectCurves(s, curve)).ToList();
        }

        private IEnumerable<XYZ> IntersectCurves(Curve curve, Curve curve1)
        {
            var iSet
                = curve.Intersect(curve1, out var iRslt);

            // Only Overlap carries crossing points; Disjoint, or Equal, Subset or Superset for
            // coincident curves, gives none.
            if (!iSet.Equals(SetComparisonResult.Overlap)) return new List<XYZ>();
            
            var fEndPoints = Enumerable.Range(0, 2).Select(curve.GetEndPoint).ToList();
            var sEndPoints = Enumerable.Range(0, 2).Select(curve1.GetEndPoint).ToList();
            
            var allEndPoints = fEndPoints.Concat(sEndPoints).ToList();

            // Example: two lines joined end to end meet at a shared end, so that point is within
            // EpsForXYPoint and is dropped; lines crossing mid-span keep their point.
            return iRslt.Cast<IntersectionResult>().Select(s => s.XYZPoint)
                .Where(x => allEndPoints.All(y => y.DistanceTo(x) > RectangleCreatorConsts.EpsForXYPoint)).ToList();
        }
    }
}
