using System;
using g3;

namespace BralaVik.Curves.Spirals
{
    /// <summary>
    /// A plane curve given by its position and derivatives over t from mTMin to mTMax.
    /// </summary>
    public abstract class BaseCurve2
    {
        /// <summary>
        /// The number of chords the arc length is measured over.
        /// </summary>
        internal const int Chords = 1000;

        protected double mTMin;
        protected double mTMax;

        protected BaseCurve2(double tmin, double tmax)
        {
            mTMin = tmin;
            mTMax = tmax;
        }

        public abstract Vector2d GetPosition(double t);

        public abstract Vector2d GetFirstDerivative(double t);

        public abstract Vector2d GetSecondDerivative(double t);

        public abstract Vector2d GetThirdDerivative(double t);

        internal double TMin => mTMin;

        internal double TMax => mTMax;

        /// <summary>
        /// The length along the curve from mTMin to t, summed over chords.
        /// </summary>
        internal double LengthTo(double t)
        {
            var length = 0.0;
            var previous = GetPosition(mTMin);
            for (var i = 1; i <= Chords; i++)
            {
                var point = GetPosition(mTMin + (t - mTMin) * i / Chords);
                length += (point - previous).Length;
                previous = point;
            }
            return length;
        }

        /// <summary>
        /// The whole length of the curve.
        /// </summary>
        protected static double ArcLengthT(BaseCurve2 curve) => curve.LengthTo(curve.mTMax);
    }
}
