/*
 * Drops points that lie within a tolerance of an earlier kept point and stores the kept ones in an
 * R-tree so later lookups can find a nearby kept point. InitialiseAndDistinct must run before
 * Nearest, because it creates the tree and sets the flat flag that Nearest and the box builder
 * read. Candidates are first narrowed by overlapping tolerance boxes, then confirmed by true
 * distance. In flat mode Z is ignored in both steps.
 */
namespace CurveDrawerNS.Entities.Common.XYZComparerNS
{
    using Autodesk.Revit.DB;
    using RTree;
    using System.Collections.Generic;
    using System.Linq;
    using CurveDrawerNS.Utils;
    using Rectangle = RTree.Rectangle;

    public class RTreeXYZComparer : IRTreeXYZComparer
    {
        /// <summary>
        /// RTree instance.
        /// </summary>
        private RTree<XYZ> _rTree;
        /// <summary>
        /// Determining whether related calculations are performed in two-dimensional
        /// or three-dimensional space.
        /// </summary>
        private bool _isFlat;

        /// <inheritdoc/>
        public IList<XYZ> InitialiseAndDistinct(IList<XYZ> points, double tolerance, bool isFlat)
        {
            // Set before any box is built, because SetBoundingBox reads this field rather than the
            // argument.
            _isFlat = isFlat;
            var distinctPoints = new List<XYZ>();
            _rTree = new RTree<XYZ>();
            
            for (int i = 0; i < points.Count; i++)
            {
                var point = points[i];
                var boundingBox = SetBoundingBox(point, tolerance);
                var intersectedPoints = _rTree.Intersects(boundingBox);
                // The first occurrence wins: with tolerance 0.1, (0,0,0) is kept, (0.05,0,0) is
                // skipped and (0.2,0,0) is kept.
                var anySpoiled = intersectedPoints.Any(x => IsSpoiled(point, x, isFlat, tolerance));
                if (anySpoiled)
                {
                    continue;
                }

                _rTree.Add(boundingBox, point);
                distinctPoints.Add(point);
            }

            return distinctPoints;
        }

        private bool IsSpoiled(XYZ x, XYZ y, bool isFlat, double tolerance)
        {
            XYZ xyz = isFlat ? x.SetElevation(0) : x;
            XYZ xyz2 = isFlat ? y.SetElevation(0) : y;
            // Strict comparison, so a point exactly tolerance away counts as distinct.
            bool flag = xyz.DistanceTo(xyz2) < tolerance;
            return flag;
        }

         /// <inheritdoc/>
        public XYZ Nearest(XYZ point, double tolerance)
        {
            var boundingBox = SetBoundingBox(point, tolerance);
            List<XYZ> intersectedPoints = _rTree.Intersects(boundingBox);
            if (!intersectedPoints.Any())
            {
                return null;
            }

            // Returns null when no kept point is closer than tolerance; the candidates are ordered
            // by DistanceTo, which includes Z even in flat mode.
            var nearestPoint = intersectedPoints.Where(x => IsSpoiled(point, x, _isFlat, tolerance)).OrderBy(x => x.DistanceTo(point)).FirstOrDefault();
            return nearestPoint;
        }

        private Rectangle SetBoundingBox(XYZ xyz, double tolerance)
        {
            var boundingBox = new Rectangle(
                (float)(xyz.X - tolerance), (float)(xyz.Y - tolerance),
                (float)(xyz.X + tolerance), (float)(xyz.Y + tolerance),
                _isFlat ? 0 : (float)(xyz.Z - tolerance),
                _isFlat ? 1 : (float)(xyz.Z + tolerance));
            return boundingBox;
        }
    }
}
