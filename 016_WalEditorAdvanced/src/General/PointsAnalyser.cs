/*
 * Reverses a wall list when it runs opposite to a point list. It compares the vector from the
 * first wall's midpoint to the last wall's midpoint, both passed through Z00, with the vector from
 * the first point to the last. A negative dot product means the two run against each other.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using WalEditorAdvanced.FamilyWork;
using WalEditorAdvanced.PointsWork;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.General
{
    static class PointsAnalyser
    {
        static void ResortWallsByStartPt(List<Wall> walls, List<XYZ> list)
        {
            // One wall or none has no direction, so the list is left as it is.
            if (walls.Count < 2) return;
            iCurve fistWall = new iCurve(walls.ZeroElem().ToiCurve().MidPoint().Z00(), walls.LastElem().ToiCurve().MidPoint().Z00(), (Document)null, 0.0001);
            iCurve firstPoints = new iCurve(list.ZeroElem().Z00(), list.LastElem().Z00(), (Document)null, 0.0001);

            XYZ vector1 = fistWall.GetVector(true);
            XYZ vector2 = firstPoints.GetVector(true);

            if (vector1.DotProduct(vector2) < 0)
                walls.Reverse();
        }
    }
}
