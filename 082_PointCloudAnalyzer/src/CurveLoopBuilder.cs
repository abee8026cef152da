using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: 055 holds another global CurveLoopBuilder

/// <summary>
/// The closed outline of the region the user picked.
/// </summary>
internal static class CurveLoopBuilder
{
    /// <summary>
    /// The points joined in order and closed; error tells why no closed outline could be made (empty when
    /// one was).
    /// </summary>
    public static CurveLoop BuildCurveLoop(List<XYZ> points, out string error)
    {
        error = string.Empty;
        var loop = SolidFamilyBuilder.BuildCurveLoop(points.ToList());

        if (loop.Count() < 3 || loop.IsOpen())
        {
            error = Localizer.Translate("msgFailedToCreateRegion") ?? "msgFailedToCreateRegion";
        }

        return loop;
    }
}
