using g3;

namespace BralaVik.Curves.Spirals
{
    /// <summary>
    /// Samples a BaseCurve2 by the fraction t of its parameter range, or by length along it.
    /// </summary>
    public static class BaseCurveUtil
    {
        private static double ToParameter(BaseCurve2 curve, double t) => curve.TMin + t * (curve.TMax - curve.TMin);

        public static Vector2d SampleT(BaseCurve2 curve, double t) => curve.GetPosition(ToParameter(curve, t));

        /// <summary>
        /// The (not normalised) first derivative at t.
        /// </summary>
        public static Vector2d TangentT(BaseCurve2 curve, double t) => curve.GetFirstDerivative(ToParameter(curve, t));

        /// <summary>
        /// The fraction t at which the length along the curve reaches a, by bisection; lengths past
        /// either end give that end.
        /// </summary>
        public static double FindTByArcLength(BaseCurve2 curve, double a)
        {
            double low = 0, high = 1;
            for (var i = 0; i < 50; i++)
            {
                var middle = (low + high) / 2;
                if (curve.LengthTo(ToParameter(curve, middle)) < a)
                    low = middle;
                else
                    high = middle;
            }
            return (low + high) / 2;
        }
    }
}
