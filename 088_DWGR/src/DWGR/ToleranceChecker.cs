/*
 * Tests whether two points lie farther apart than Revit's short-curve tolerance or than a given
 * distance.
 */
using Autodesk.Revit.DB;

namespace DWGR;

public class ToleranceChecker
{
   
    public static bool isTolerance(Document doc, XYZ p0, XYZ p1)
    {
        return p0.DistanceTo(p1) > doc.Application.ShortCurveTolerance;
    }

    public static object isTolerance(double dist, XYZ p0, XYZ p1)
    {
        return p0.DistanceTo(p1) > dist;
    }
}
