using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace Extrapolator.Calc
{
    /// <summary>
    /// Class for generating random numbers and points on a mesh triangle.
    /// </summary>
    internal class Randomizer
    {
        /// <summary>
        /// The fixed seed gives the same sequence on every run. All methods share this one
        /// generator, so the order of calls changes which values each one gets.
        /// </summary>
        private static Random random = new Random(0);

        /// <summary>
        /// Generates a random number within a specified range.
        /// </summary>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        /// <returns>A random number within the specified range.</returns>
        public static double GetRandomInRange(double min, double max)
        {
            return random.NextDouble() * (max - min) + min;
        }


        /// <summary>
        /// Generates a list of random points within a specified boundary.
        /// </summary>
        /// <param name="_pointList">The list of points defining the boundary.</param>
        /// <param name="count">The number of random points to generate.</param>
        /// <returns>A list of random points.</returns>
        public static List<double[]> GenerateRandomPoints(double[,] _pointList, int count)
        {
            double minX = 0.0, minY = 0.0, maxX = 0.0, maxY = 0.0;
            for (int i = 0; i < _pointList.GetLength(0); i += 1)
            {
                double x = _pointList[i, 0];
                double z = _pointList[i, 1];
                // Column 0 sets the range used for the first generated coordinate, and column 1
                // the range for the second. This matches the column order used by
                // IsInsideBoundary.
                minY = Math.Min(minY, x);
                maxY = Math.Max(maxY, x);
                maxX = Math.Max(maxX, z);
                minX = Math.Min(minX, z);
            }

            List<double[]> points = new List<double[]>();

            // Candidates outside the boundary are discarded and redrawn, so the loop runs until
            // enough points land inside the outline.
            for (int i = 0; i < count;)
            {
                double x = random.NextDouble() * (maxY - minY) + minY;
                double y = random.NextDouble() * (maxX - minX) + minX;

                if (!IsInsideBoundary(_pointList, x, y))
                    continue;

                points.Add(new double[] { x, y });
                i += 1;
            }
            return points;
        }
        private static bool IsInsideBoundary(double[,] _pointList, double x, double y)
        {
            int i = 0;
            int j = _pointList.GetLength(0) - 1;
            double x2;
            double x1;
            double y1;
            double z2;
            int intersections = 0;

            // j trails i, so the first edge joins the last vertex to the first and the outline is
            // closed.
            for (; i < _pointList.GetLength(0); j = i, i += 1)
            {
                x1 = _pointList[i, 0];
                y1 = _pointList[i, 1];
                x2 = _pointList[j, 0];
                z2 = _pointList[j, 1];

                // The straddle test limits counting to edges that cross the horizontal line
                // through y. A horizontal edge yields an infinite or NaN quotient here without
                // throwing, and that test excludes it.
                if ((x < (x2 - x1) * (y - y1) / (z2 - y1) + x1) && (y1 > y != z2 > y))
                    ++intersections;
            }
            // An odd number of crossings to the right means the point is inside.
            return intersections % 2 == 1;
        }
        /// <summary>
        /// Generates a random point on a mesh triangle.
        /// </summary>
        /// <param name="triangle">The MeshTriangle object.</param>
        /// <returns>A random point on the mesh triangle.</returns>
        public static Autodesk.Revit.DB.XYZ GetRandomPointOnMeshTriangle(Autodesk.Revit.DB.MeshTriangle triangle)
        {
            XYZ v0= triangle.get_Vertex(0);
            XYZ v1;
            // The three weights are non-negative and sum to 1, so the result lies on the triangle.
            // For example, 0.5, then 0.2 × 0.5 = 0.1, leaves 0.4.
            double coefficientV0 = random.NextDouble();
            double coefficientV1 = random.NextDouble() * (1 - coefficientV0);
            double coefficientV2 = 1 - coefficientV0 - coefficientV1;
            XYZ v2;

            v1 = triangle.get_Vertex(1);
            v2 = triangle.get_Vertex(2);

            return (coefficientV0 * v0) + (coefficientV1 * v1) + (coefficientV2 * v2);
        }
    }
}
