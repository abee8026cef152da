/*
 * Decides whether two Revit lines share the same endpoints within a 0.005 tolerance, in either
 * direction.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace InsertCivilData.Entities.LineComparerNS
{
    public class LineComparer : ILineComparer
    {
        public LineComparer()
        {
        }

        public bool AreSame(Line line1, Line line2)
        {
            if (line1 == null || line2 == null)
            {
                return false;
            }
            // Tessellating a Line yields its two endpoints, compared in order and then reversed;
            // for example (0,0,0)-(10,0,0) and (10,0,0)-(0,0,0.001) match through the reversed
            // check.
            IList<XYZ> line1Xyzs = line1.Tessellate();
            IList<XYZ> line2Xyzs = line2.Tessellate();
            bool isSame =
                line1Xyzs[0].DistanceTo(line2Xyzs[0]) < 0.005 &&
                line1Xyzs[1].DistanceTo(line2Xyzs[1]) < 0.005;
            bool isReverseSame =
                line1Xyzs[1].DistanceTo(line2Xyzs[0]) < 0.005 &&
                line1Xyzs[0].DistanceTo(line2Xyzs[1]) < 0.005;
            bool isSameStartLine = isSame || isReverseSame;
            return isSameStartLine;
        }
    }
}
