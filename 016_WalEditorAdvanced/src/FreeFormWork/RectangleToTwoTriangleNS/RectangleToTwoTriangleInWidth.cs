/*
 * Splits a four-point face into two triangles along the diagonal from its second point to its
 * fourth, and provides an angle helper in degrees.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace WalEditorAdvanced.FreeFormWork.RectangleToTwoTriangleNS
{
    internal class RectangleToTwoTriangleInWidth : IRectangleToTwoTriangle
    {
        public List<List<XYZ>> Converting(List<XYZ> points)
        {
            var p1 = points[0];
            var p2 = points[1];
            var p3 = points[2];
            var p4 = points[3];


            // For corners A, B, C, D the result is ABD and DBC.
            var t1 = new List<XYZ>()
            {
                p1,
                p2,
                p4
            };

            var t2 = new List<XYZ>()
            {
                p4,
                p2,
                p3
            };

            return new List<List<XYZ>>()
            {
                t1,
                t2
            };
        }

        /// <summary>
        /// Measures the turn between the directions p1→p2 and p2→p3, not the corner angle at p2.
        /// For example, (0,0,0), (1,0,0), (1,1,0) give 90, and three points on a straight line give
        /// 0. Coincident points give NaN.
        /// </summary>
        public static double GetAngleBetweenThreePoints(XYZ p1, XYZ p2, XYZ p3)
        {
            var w1 = p2 - p1;
            var w2 = p3 - p2;

            return Math.Acos(w1.DotProduct(w2) / (w1.GetLength() * w2.GetLength())) / Math.PI * 180;
        }
    }
}
