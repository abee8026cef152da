using Autodesk.Revit.DB;

namespace RevitSectionPropertyLines.Entities
{
    internal static class CurveCenterExtensions
    {
        /// <summary>
        /// The middle of the curve in the coordinates of the given transform (a view's crop box).
        /// </summary>
        public static XYZ CenterPointTransformed(this Curve curve, Transform transform)
        {
            return transform.Inverse.OfPoint(curve.Evaluate(0.5, true));
        }

        public static XYZ CenterPointTransformed(this CurveElement curveElement, Transform transform)
        {
            return curveElement.GeometryCurve.CenterPointTransformed(transform);
        }
    }
}
