/*
 * Builds a bound line between the first two end vertices of a slab shape crease, or returns null
 * when they are too close to form one.
 */
using UltimateTopographyEditTool.Common.GeometryCreationToolsNS;

using Autodesk.Revit.DB;

using System.Linq;

namespace UltimateTopographyEditTool.Common.Extensions;

/// <summary>
/// Extension for <see cref="SlabShapeCrease"/>
/// </summary>
internal static class SlabShapeCreaseExtensions
{
    #region Public methods

    public static Curve GetCurve(this SlabShapeCrease slabShapeCrease)
    {
        var lineEnds = slabShapeCrease.EndPoints.Cast<SlabShapeVertex>().Select(s => s.Position).ToList();
        // Line.CreateBound rejects lines that are too short, so null is returned for them instead.
        if (lineEnds[0].DistanceTo(lineEnds[1]) < GeometryCreationTools.DistinguishingLinesTolerance)
            return null;

        return Line.CreateBound(lineEnds[0], lineEnds[1]);
    }
    #endregion
}
