/*
 * Nearest-point search helpers, one over XYZ points and one over parallel X and Y coordinate lists
 * in the plane.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace DWGR
{
    public class PointUtils
    {
        /// <summary>
        /// Returns null for an empty list. Because the comparison is strict, ties keep the earliest
        /// point.
        /// </summary>
        static public XYZ FindClosestPoint(XYZ pointA, List<XYZ> points)
        {
            double distance = double.MaxValue;
            XYZ closest = null;
            foreach (XYZ point in points)
            {
                var d1 = pointA.DistanceTo(point);
                if (d1 < distance)
                {
                    distance = d1;
                    closest = point;
                }
            }
            return closest;
        }

        /// <summary>
        /// Points 1e9 or more away are never chosen. If none is closer, or the lists are empty, the
        /// result is (0,0,0). listY must have at least as many items as listX. Z is always 0.
        /// </summary>
        static public XYZ FindClosestPoint(double pointX, double pointY, List<double> listX, List<double> listY)
        {
            var dmin = 1000000000.0;
            var xmin = 0.0;
            var ymin = 0.0;

            for (var i = 0; i <= listX.Count - 1; i++)
            {
                var dist = Distance(pointX, pointY, listX[i], listY[i]);
                if (dist < dmin)
                {
                    dmin = dist;
                    xmin = listX[i];
                    ymin = listY[i];
                }
            }

            return new XYZ(xmin, ymin, 0.0);
        }

        /// <summary>
        /// Plain 2D Euclidean distance; for example, (0,0) and (3,4) give 5.
        /// </summary>
        static public double Distance(double x1, double y1, double x2, double y2)
        {
            double n1 = Math.Sqrt(Math.Pow((x1 - x2), 2) + Math.Pow((y1 - y2), 2));
            return n1;
        }
    }
}
