/*
 * Splits a four-point face, given in order around its outline, into two triangles along the
 * diagonal from the first point to the third.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace WalEditorAdvanced.FreeFormWork.RectangleToTwoTriangleNS
{
    internal class RectangleToTwoTriangleInHeight : IRectangleToTwoTriangle
    {
        public List<List<XYZ>> Converting(List<XYZ> points)
        {
            var p1 = points[0];
            var p2 = points[1];
            var p3 = points[2];
            var p4 = points[3];


            // For corners A, B, C, D the result is ABC and ACD; any points after the fourth are
            // ignored.
            var t1 = new List<XYZ>()
            {
                p1,
                p2,
                p3
            };

            var t2 = new List<XYZ>()
            {
                p1,
                p3,
                p4
            };

            return new List<List<XYZ>>()
            {
                t1,
                t2
            };
        }
    }
}
