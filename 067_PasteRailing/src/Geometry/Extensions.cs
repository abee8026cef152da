using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace PasteRailing.Geometry
{
    /// <summary>
    /// Every helper here returns a new object and leaves its input unchanged.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// Clones the specified UV point.
        /// </summary>
        /// <param name="point">The UV point.</param>
        /// <returns>An UV point.</returns>
        public static UV Clone(this UV point)
        {
            return new UV(point.U, point.V);
        }

        /// <summary>
        /// Clones the specified XYZ point.
        /// </summary>
        /// <param name="point">The XYZ point.</param>
        /// <returns>An XYZ point.</returns>
        public static XYZ Clone(this XYZ point)
        {
            return new XYZ(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// Clones the specified curve loop.
        /// </summary>
        /// <param name="curveLoop">The curve loop.</param>
        public static CurveLoop Clone(this CurveLoop curveLoop)
        {
            return CurveLoop.CreateViaCopy(curveLoop);
        }

        /// <summary>
        /// Creates the point.
        /// </summary>
        /// <param name="point">The point.</param>
        public static Point CreatePoint(this XYZ point)
        {
            return Point.Create(point);
        }

        /// <summary>
        /// Creates the points.
        /// </summary>
        /// <param name="points">The points.</param>
        public static List<Point> CreatePoints(this List<XYZ> points)
        {
            return points.Select(x => Point.Create(x)).ToList();
        }

        /// <summary>
        /// Makes the point flat.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="Z">The z coordinate</param>
        public static XYZ Flat(this XYZ point, double Z = 0D)
        {
            // Only the height is replaced; X and Y pass through unchanged, and a new point is
            // returned.
            return new XYZ(point.X, point.Y, Z);
        }

        /// <summary>
        /// Makes the points flat.
        /// </summary>
        /// <param name="Z">The z coordinate</param>
        /// <param name="points">The points.</param>
        public static List<XYZ> Flat(this List<XYZ> points, double Z = 0D)
        {
            return points.Select(x => x.Flat(Z)).ToList();
        }

        /// <summary>
        /// Translates the curve to the Z = 0.
        /// </summary>
        /// <param name="curve">The curve.</param>
        /// <returns>Translated curve</returns>
        public static Curve TranslateToZero(this Curve curve)
        {
            // The offset comes from the start point only, so only that point lands at Z = 0; a
            // sloped or non-planar curve keeps its height differences. Example: a curve from Z 3
            // to Z 5 ends up running from 0 to 2.
            return curve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * -curve.GetEndPoint(0).Z));
        }

        /// <summary>
        /// Translates the curve to the Z coordinate.
        /// </summary>
        /// <param name="curve">The curve.</param>
        /// <param name="Z">The z coordinate</param>
        /// <returns>Translated curve</returns>
        public static Curve TranslateToZ(this Curve curve, double Z = 0D)
        {
            // A positive or negative offset moves the curve up or down so that its start point
            // sits at Z. Example: with Z = 2 and a start at Z 7, the curve moves down by 5.
            return curve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * ((Z) - curve.GetEndPoint(0).Z)));
        }

        /// <summary>
        /// Translates the curve loop to the Z = 0.
        /// </summary>
        /// <param name="curveLoop">The curve loop.</param>
        /// <returns>Translated curve loop</returns>
        public static CurveLoop TranslateToZero(this CurveLoop curveLoop, double Z = 0D)
        {
            // The Z parameter is never read; the loop always moves to zero. The offset comes from
            // the first curve's start point, so a loop whose points differ in height keeps those
            // differences. An empty loop throws from First().
            return CurveLoop.CreateViaTransform(curveLoop, Transform.CreateTranslation(XYZ.BasisZ * -curveLoop.First().GetEndPoint(0).Z));
        }

        /// <summary>
        /// Translates the curve loop to the Z coordinate.
        /// </summary>
        /// <param name="curveLoop">The curve loop.</param>
        /// <param name="Z">The z coordinate</param>
        /// <returns>Translated curve loop</returns>
        public static CurveLoop TranslateToZ(this CurveLoop curveLoop, double Z = 0D)
        {
            // The whole loop is moved by one vertical offset, taken from the first curve's start
            // point. Example: with Z = 10 and a start at Z 4, every curve rises by 6.
            return CurveLoop.CreateViaTransform(curveLoop, Transform.CreateTranslation(XYZ.BasisZ * (Z - curveLoop.First().GetEndPoint(0).Z)));
        }
    }
}
