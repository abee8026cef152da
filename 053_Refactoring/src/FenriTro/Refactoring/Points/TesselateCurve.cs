/*
 * Adds a Curve extension that returns sample points: ten points just inside the ends of a line, or
 * Revit's own tessellation for any other curve.
 */
namespace FenriTro.Refactoring.Points
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    public static class TesselateCurve
    {
        public static List<XYZ> Tesselate(this Curve curve)
        {
            List<XYZ> tessPoints = new List<XYZ>();
            if (curve is Line)
            {
                // Normalized parameters 0.001 to 0.005 and then 0.995 to 0.999 give five points
                // near each end, in order along the line and never at the endpoints themselves.
                for (int i = 1; i <= 5; i++)
                {
                    double parameterBetwin = 0.0 + 0.001 * i;
                    XYZ xyzBetwinPoint = curve.Evaluate(parameterBetwin, true);
                    tessPoints.Add(xyzBetwinPoint);
                }
                for (int i = 5; i >= 1; i--)
                {
                    double parameterBetwin = 1.0 - 0.001 * i;
                    XYZ xyzBetwinPoint = curve.Evaluate(parameterBetwin, true);
                    tessPoints.Add(xyzBetwinPoint);
                }
            }
            else
            {
                tessPoints = curve.Tessellate().ToList();
            }
            return tessPoints;
        }
    }
}
