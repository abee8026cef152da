using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace CurbRampCreator
{
    /// <summary>
    /// The list and curve checks that the ramp code calls as extension methods.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// True for a list that exists and holds an item.
        /// </summary>
        public static bool CheckIfAny<T>(this IEnumerable<T> items) => items != null && items.Any();

        public static bool CountIsSafe<T>(this IEnumerable<T> items) => items != null && items.Any();

        public static bool IsValid<T>(this IEnumerable<T> items) => items != null && items.Any();

        public static IEnumerable<Curve> GetCurves(this CurveArray curves) => curves.Cast<Curve>();

        /// <summary>
        /// The points along the curve (a line gives its two ends).
        /// </summary>
        public static IEnumerable<XYZ> GetSplineBetweenPointsWithoutStraightLine(this Curve curve) => curve.Tessellate();

        /// <summary>
        /// A point closer than 0.001 to the line lies on it.
        /// </summary>
        public static bool IsAlmostOverlappingPoint(this Line line, XYZ point) => line.Distance(point) < 0.001;
    }
}
