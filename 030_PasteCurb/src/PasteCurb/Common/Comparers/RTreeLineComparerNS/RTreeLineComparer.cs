/*
 * Removes overlapping Revit lines from a list. An R-tree of padded bounding boxes finds nearby
 * candidates cheaply, and an exact check then tests whether one line's endpoints lie on the other.
 * Distinct walks the input once, calling GetRectangleFromLine for the lookup and CurveInclude for
 * the test.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;

namespace PasteCurb.Common.Comparers.RTreeLineComparerNS;

public partial class RTreeLineComparer
{
    /// <summary>
    /// When a line overlaps any kept line, both it and those kept lines leave the result. The
    /// matched lines stay in the tree, so later lines can still match them, and the input order
    /// affects the output.
    /// </summary>
    public static IList<Line> Distinct(IList<Line> curveList, Document doc)
    {
        RTree<Line> tree = new();
        List<Line> distinctList = new();
        
        foreach (var curve in curveList)
        {
            Rectangle envelope = GetRectangleFromLine(curve);

            var res = tree.Contains(envelope).Union(tree.Intersects(envelope)).ToList().Where(c => CurveInclude(curve, c)).ToList();
            
            if (res.Any())
            {
                distinctList = distinctList.Except(res).ToList();
                continue;
            }
            
            tree.Add(envelope, curve);
            distinctList.Add(curve);
        }

        return distinctList;
    }

    private static Rectangle GetRectangleFromLine(Line line)
    {
        // The box is padded by 0.1 on each axis so that touching or flat lines still intersect:
        // endpoints (0,0,0) and (2,1,0) give X −0.1..2.1, Y −0.1..1.1 and Z −0.1..0.1.
        var points = Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList();
        var minX = points.Min(p => p.X) - 0.1;
        var maxX = points.Max(p => p.X) + 0.1;
        var minY = points.Min(p => p.Y) - 0.1;
        var maxY = points.Max(p => p.Y) + 0.1;
        var minZ = points.Min(p => p.Z) - 0.1;
        var maxZ = points.Max(p => p.Z) + 0.1;
        return new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
    }

    private static bool CurveInclude(Line curve, Line currentCurve)
    {
        // With equal lengths, currentCurve counts as the bigger one. The result is true only when
        // both endpoints of the shorter line pass IsPointOnCurve against the longer.
        Line biggerCurve = curve.Length > currentCurve.Length ? curve : currentCurve;
        Line smallerCurve = new List<Line> { curve, currentCurve }.Except(new List<Line>{ biggerCurve }).First();
        return Enumerable.Range(0, 2).Select(smallerCurve.GetEndPoint).ToList().All(point => IsPointOnCurve(biggerCurve, point));
    }
}
