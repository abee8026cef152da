using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;

namespace InsertCivilData.Entities.RTreeXYZComparerNS
{
    /// <summary>
    /// Spatial index of points used to remove near-duplicates and to look up the closest stored
    /// point. In flat mode elevation is ignored.
    /// </summary>
    public class RTreeXYZComparer : IRTreeXYZComparer
    {
        private RTree<XYZ> _tree;
        private bool _isFlat;

        public List<XYZ> InitialiseAndDistinct(
            List<XYZ> points,
            double tolerance,
            bool isFlat)
        {
            _isFlat = isFlat;
            List<XYZ> resultingList = new List<XYZ>();
            _tree = new RTree<XYZ>(); 

            for (int i = 0; i < points.Count; i++)
            {
                XYZ point = points[i];

                Rectangle currentRectangle
                    = FromPoint(point, tolerance);

                // A point is kept only when no point already kept lies within the tolerance. The
                // first occurrence wins, so input order decides which duplicates survive.
                bool include = false == _tree.Intersects(currentRectangle)
                    .Any(x => IsClose(x, point, isFlat, tolerance));

                if (include)
                {
                    _tree.Add(currentRectangle, point);
                    resultingList.Add(point);
                }
            }

            return resultingList;
        }

        private bool IsClose(
            XYZ firstPoint,
            XYZ secondPoint,
            bool isFlat,
            double tolerance)
        {
            XYZ normalizedFirstPoint
                = isFlat ? SetElevation(firstPoint) : firstPoint;

            XYZ normalizedSecondPoint
                = isFlat ? SetElevation(secondPoint) : secondPoint;

            // The comparison is strict, so two points exactly a tolerance apart both stay.
            return normalizedFirstPoint.DistanceTo(normalizedSecondPoint)
                   < tolerance;
        }

        private XYZ SetElevation(XYZ firstPoint)
        {
            return new XYZ(
                firstPoint.X, firstPoint.Y, 0);
        }

        /// <summary>
        /// Must be called after InitialiseAndDistinct. Candidates come from a box, so a corner hit
        /// can be up to tolerance·√3 away.
        /// </summary>
        public XYZ Nearest(
            XYZ point,
            double tolerance)
        {
            Rectangle rectangle = FromPoint(point, tolerance);
            List<XYZ> list = _tree.Intersects(rectangle);

            if (!list.Any())
                return null;

            return list.OrderBy(x => x.DistanceTo(point)).First();
        }

        private Rectangle FromPoint(
            XYZ point,
            double tolerance)
        {
            // In flat mode every box spans Z from 0 to 1, so overlap depends only on X and Y. The
            // float cast can shift the box edges slightly at large coordinates.
            return new Rectangle(
                (float)(point.X - tolerance),
                (float)(point.Y - tolerance),
                (float)(point.X + tolerance),
                (float)(point.Y + tolerance),
                (float)(_isFlat ? 0 : point.Z - tolerance),
                (float)(_isFlat ? 1 : point.Z + tolerance));
        }
    }
}
