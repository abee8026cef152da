/*
 * Holds shared numeric settings as public static fields; none are const or readonly, so any code
 * can reassign them at run time.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

static class GeometryConstants
{

    public static double OffsetDistance = 3;
    public static double MaxLength = 29999;
    public static double Tolerance = 0.05;
    public static double UnitScale = 1;

    public static double RatioThreshold = 0.2;

}
