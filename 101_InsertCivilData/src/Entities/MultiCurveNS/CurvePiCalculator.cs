using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.MultiCurveNS
{
    /// <summary>
    /// The point of intersection (PI) of a curve: where the tangents at its two ends meet in plan.
    /// Parallel end tangents meet nowhere, which gives null.
    /// </summary>
    internal class CurvePiCalculator
    {
        public XYZ Calculate(Curve curve)
        {
            XYZ start = curve.GetEndPoint(0);
            XYZ end = curve.GetEndPoint(1);
            XYZ startTangent = curve.ComputeDerivatives(curve.GetEndParameter(0), false).BasisX;
            XYZ endTangent = curve.ComputeDerivatives(curve.GetEndParameter(1), false).BasisX;
            double cross = startTangent.X * endTangent.Y - startTangent.Y * endTangent.X;
            if (System.Math.Abs(cross) < 1e-12)
                return null;
            XYZ between = end - start;
            double t = (between.X * endTangent.Y - between.Y * endTangent.X) / cross;
            return new XYZ(start.X + startTangent.X * t, start.Y + startTangent.Y * t, start.Z);
        }
    }
}
