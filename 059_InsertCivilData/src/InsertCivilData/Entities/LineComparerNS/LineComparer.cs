/*
 * Treats two lines as the same when their endpoints match within 0.005 in either direction; for
 * example, (0,0,0)-(1,0,0) matches (1,0,0)-(0.001,0,0). A null line gives false.
 */
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.LineComparerNS;

public class LineComparer : ILineComparer
{
    public LineComparer()
    {
    }

    public bool AreSame(Line line1, Line line2)
    {
        if (line1 is null || line2 is null) return false;

        var points1 = line1.Tessellate();
        var points2 = line2.Tessellate();

        var diff1 = points1[0].DistanceTo(points2[0]);
        var diff2 = points1[1].DistanceTo(points2[1]);

        var diff3 = points1[1].DistanceTo(points2[0]);
        var diff4 = points1[0].DistanceTo(points2[1]);

        var toRet = (diff1 < 0.005 && diff2 < 0.005)
                    || (diff3 < 0.005 && diff4 < 0.005);
        
        return toRet;
    }
}
