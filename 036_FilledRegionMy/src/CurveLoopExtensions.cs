using System.Linq;
using Autodesk.Revit.DB;

internal static class CurveLoopExtensions
{
    /// <summary>
    /// True for a loop whose curves are all arcs, such as a circle that the converter returned as
    /// arc pieces.
    /// </summary>
    public static bool IsArcCurveLoop(this CurveLoop curveLoop)
    {
        return curveLoop.Any() && curveLoop.All(curve => curve is Arc);
    }
}
