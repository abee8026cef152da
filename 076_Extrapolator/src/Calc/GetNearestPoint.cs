using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Extrapolator.Calc
{
    /// <summary>
    /// Class for finding the nearest point in a plane.
    /// </summary>
    internal class GetNearestPoint
    {
        /// <summary>
        /// Calculates the closest point to the given coordinates, 
        /// using the provided rectangle points and RTree comparer.
        /// </summary>
        /// <param name="x">The X coordinate of the point.</param>
        /// <param name="y">The Y coordinate of the point.</param>
        /// <param name="comparer">An RTreeXYZComparer instance.</param>
        /// <param name="flatRectanglePoints">A list of XYZ points representing a rectangle.</param>
        /// <returns>An array with the coordinates of the nearest point, or an array of zeros if no point is found.</returns>
        public static double[] FindNearestPointInPlane(double x, double y, RTreeXYZComparer comparer, IList<XYZ> flatRectanglePoints)
        {
            double radius;
            int step = 0;
            XYZ checkPoint;

            // Both the search point and the candidates are set to this same elevation, so their Z
            // values cancel and only plan distance is compared.
            checkPoint = new XYZ(x, y, 3800);
            // The search radius starts at a quarter of the distance to the farthest rectangle
            // point and grows over four steps. A farthest distance of 100 gives radii of 25, 50,
            // 75 and 100.
            radius = 0.25 * flatRectanglePoints.Max(s => s.DistanceTo(checkPoint));

            for (; step < 4; step += 1)
            {
                double currentRadius = radius * (step + 1);

                RTree.Rectangle rectangle = comparer.FromPoint(checkPoint, currentRadius);
                IList<XYZ> points = comparer.Intersect(rectangle);

                // Candidates are compared at the fixed elevation, but the returned point keeps its
                // stored Z.
                XYZ point = points.Select(s => (point: s, distance: SetElevation(s).DistanceTo(checkPoint)))
                                  .OrderBy(item => item.distance)
                                  .FirstOrDefault().point;

                // When no candidates are found, FirstOrDefault returns a default tuple whose point
                // is null, so the next radius is tried.
                if (!(point is null))
                {
                    return new double[3] { point.X, point.Y, point.Z };
                }
            }
            // All zeros when no point lies within any of the four radii.
            return new double[3];
        }

        private static XYZ SetElevation(XYZ xyz)
        {
            return new XYZ(xyz.X, xyz.Y, 3800);
        }
    }
}
