/*
 * Evaluates a 2D cubic Hermite spline through a list of points, each with its own tangent.
 * GetSegmentAndLocalT maps a global parameter to a segment index and a local value in [0,1]. The
 * position and derivative methods blend that segment's two end points and tangents with the
 * Hermite basis functions. For derivatives they rescale by the segment count, so results are per
 * global parameter. When closed, one extra segment joins the last point back to the first. The
 * point and tangent arrays are owned copies, and the setters, Reverse and Transform change them in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using g3;

namespace BralaVik.Curves.Spirals
{
    public class HermiteSpline2d : BaseCurve2, IParametricCurve2d
    {
        public int PointsCount;
        public Vector2d[] Points;
        public Vector2d[] Tangents;
        protected bool is_closed;
        
        public bool IsClosed
        {
            get => is_closed;
            set => is_closed = value;
        }

        public double ParamLength => mTMax - mTMin;
        public bool HasArcLength => true;
        public double ArcLength => ArcLengthT(this);
        public bool IsTransformable => true;

        /// <summary>
        /// Both arrays are copied, so later changes to the caller's arrays do not affect the curve;
        /// they must have equal length and at least two entries.
        /// </summary>
        public HermiteSpline2d(Vector2d[] points, Vector2d[] tangents, bool isClosed = false)
            : base(0, 1)
        {
            if (points == null || tangents == null)
                throw new ArgumentNullException("points or tangents is null");

            if (points.Length < 2)
                throw new ArgumentException("PointsCount must be 2 or larger");

            if (points.Length != tangents.Length)
                throw new ArgumentException("Points count must be equal to Tangents count");

            PointsCount = points.Length;
            Points = new Vector2d[PointsCount];
            Tangents = new Vector2d[PointsCount];
            Array.Copy(points, Points, PointsCount);
            Array.Copy(tangents, Tangents, PointsCount);
            is_closed = isClosed;
        }

        public HermiteSpline2d(IList<Vector2d> points, IList<Vector2d> tangents, bool isClosed = false)
            : this(points.ToArray(), tangents.ToArray(), isClosed)
        {
            
        }

        /// <summary>
        /// Derives tangents from the points Catmull-Rom style: each is half the difference of its
        /// two neighbors, wrapping around when closed. Example, open (0,0),(1,0),(3,0): tangents
        /// (1,0),(1.5,0),(2,0).
        /// </summary>
        public HermiteSpline2d(Vector2d[] points, bool isClosed = false)
            : base(0, 1)
        {
            if (points == null)
                throw new ArgumentNullException("points or tangents is null");

            if (points.Length < 2)
                throw new ArgumentException("PointsCount must be 2 or larger");

            
            PointsCount = points.Length;
            Points = new Vector2d[PointsCount];
            Tangents = new Vector2d[PointsCount];
            Array.Copy(points, Points, PointsCount);
            is_closed = isClosed;

            for (var i = 0; i < PointsCount; i++)
            {
                if (isClosed)
                {
                    int prev = (i - 1 + PointsCount) % PointsCount;
                    int next = (i + 1) % PointsCount;
                    Tangents[i] = 0.5 * (Points[next] - Points[prev]);
                }
                else
                {
                    // An open spline has no neighbor past either end, so the first and last
                    // tangents fall back to the adjacent chord.
                    if (i == 0)
                        Tangents[i] = Points[1] - Points[0];
                    else if (i == PointsCount - 1)
                        Tangents[i] = Points[PointsCount - 1] - Points[PointsCount - 2];
                    else
                        Tangents[i] = 0.5 * (Points[i + 1] - Points[i - 1]);
                }
            }
        }

        public int GetNumPoints()
        {
            return PointsCount;
        }

        /// <summary>
        /// Only the point changes; its tangent stays as stored, including one derived by the
        /// points-only constructor.
        /// </summary>
        public void SetPoint(int i, Vector2d p)
        {
            if (0 <= i && i < PointsCount)
                Points[i] = p;
        }

        public Vector2d GetPoint(int i)
        {
            // Out-of-range indices return a vector of double.MaxValue instead of throwing.
            if (0 <= i && i < PointsCount)
                return Points[i];
            else
                return new Vector2d(double.MaxValue, double.MaxValue);
        }

        public void SetTangent(int i, Vector2d t)
        {
            if (0 <= i && i < PointsCount)
                Tangents[i] = t;
        }

        public Vector2d GetTangent(int i)
        {
            if (0 <= i && i < PointsCount)
                return Tangents[i];
            else
                return new Vector2d(double.MaxValue, double.MaxValue);
        }

        /// <summary>
        /// Example: four open points give three segments; a t halfway through the range gives x =
        /// 1.5, so segment 1 at local 0.5.
        /// </summary>
        protected void GetSegmentAndLocalT(double t, out int seg, out double tSeg)
        {
            // Clamping maps parameters outside the range onto the curve's ends.
            double param = MathUtil.Clamp((t - mTMin) / (mTMax - mTMin), 0, 1);
            int maxSeg = is_closed ? PointsCount : PointsCount - 1;
            double x = (param) * maxSeg;
            seg = (int)Math.Floor(x);
            // At the range end x equals maxSeg, which would index past the last segment; it is
            // pulled back to the last segment with local value 1.
            if (seg >= maxSeg) seg = maxSeg - 1;
            tSeg = x - seg;
        }
        /// <summary>
        /// Cubic Hermite basis weights: h00 and h01 weight the start and end points, h10 and h11
        /// the start and end tangents. The dh, ddh and dddh functions are their first, second and
        /// third derivatives in the local parameter.
        /// </summary>
        private static double h00(double a)
        {
            return 2 * a * a * a - 3 * a * a + 1;
        }
        private static double h10(double a)
        {
            return a * a * a - 2 * a * a + a;
        }
        private static double h01(double a)
        {
            return -2 * a * a * a + 3 * a * a;
        }
        private static double h11(double a)
        {
            return a * a * a - a * a;
        }

        private static double dh00(double a)
        {
            return 6 * a * a - 6 * a;
        }

        private static double dh10(double a)
        {
            return 3 * a * a - 4 * a + 1;
        }

        private static double dh01(double a)
        {
            return -6 * a * a + 6 * a;
        }

        private static double dh11(double a)
        {
            return 3 * a * a - 2 * a;
        }

        private static double ddh00(double a)
        {
            return 12 * a - 6;
        }

        private static double ddh10(double a)
        {
            return 6 * a - 4;
        }

        private static double ddh01(double a)
        {
            return -12 * a + 6;
        }

        private static double ddh11(double a)
        {
            return 6 * a - 2;
        }

        private static double dddh00(double a)
        {
            return 12;
        }

        private static double dddh10(double a)
        {
            return 6;
        }

        private static double dddh01(double a)
        {
            return -12;
        }

        private static double dddh11(double a)
        {
            return 6;
        }

        public override Vector2d GetPosition(double t)
        {
            GetSegmentAndLocalT(t, out var seg, out var tSeg);
            // The modulo wraps only the closing segment of a closed spline back to point 0; in an
            // open spline no segment starts at the last index.
            var next = (seg + 1) % PointsCount;

            var p0 = Points[seg];
            var d0 = Tangents[seg];
            var p1 = Points[next];
            var d1 = Tangents[next];

            // This gives p0 at local 0 and p1 at local 1, with the tangents setting the end slopes
            // per unit of local parameter.
            var q = h00(tSeg) * p0 + h10(tSeg) * d0 + h01(tSeg) * p1 + h11(tSeg) * d1;

            return q;
        }

        public override Vector2d GetFirstDerivative(double t)
        {
            GetSegmentAndLocalT(t, out var seg, out var tSeg);
            var next = (seg + 1) % PointsCount;

            var p0 = Points[seg];
            var d0 = Tangents[seg];
            var p1 = Points[next];
            var d1 = Tangents[next];

            // The first derivative is scaled by the segment count so it is taken with respect to the global t.
            int maxSeg = is_closed ? PointsCount : PointsCount - 1;
            var q = (maxSeg / (mTMax - mTMin)) * (dh00(tSeg) * p0 + dh10(tSeg) * d0 + dh01(tSeg) * p1 + dh11(tSeg) * d1);

            return q;
        }

        public override Vector2d GetSecondDerivative(double t)
        {
            GetSegmentAndLocalT(t, out var seg, out var tSeg);
            var next = (seg + 1) % PointsCount;

            var p0 = Points[seg];
            var d0 = Tangents[seg];
            var p1 = Points[next];
            var d1 = Tangents[next];

            // Scaled by the square of the segment count, as the first derivative is by the count.
            double scale = (is_closed ? PointsCount : PointsCount - 1) / (mTMax - mTMin);
            var q = scale * scale * (ddh00(tSeg) * p0 + ddh10(tSeg) * d0 + ddh01(tSeg) * p1 + ddh11(tSeg) * d1);

            return q;
        }

        public override Vector2d GetThirdDerivative(double t)
        {
            GetSegmentAndLocalT(t, out var seg, out var tSeg);
            var next = (seg + 1) % PointsCount;

            var p0 = Points[seg];
            var d0 = Tangents[seg];
            var p1 = Points[next];
            var d1 = Tangents[next];

            double scale = (is_closed ? PointsCount : PointsCount - 1) / (mTMax - mTMin);
            // The third derivatives of the cubic basis are constants, so within a segment this
            // result does not vary with the local parameter.
            var q = scale * scale * scale * (dddh00(tSeg) * p0 + dddh10(tSeg) * d0 + dddh01(tSeg) * p1 + dddh11(tSeg) * d1);

            return q;
        }

        // pamaraterized curve information
        public Vector2d SampleT(double t) => BaseCurveUtil.SampleT(this, t);
        /// <summary>
        /// Normalized, so this is a unit direction rather than the derivative's size.
        /// </summary>
        public Vector2d TangentT(double t) => BaseCurveUtil.TangentT(this, t).Normalized;
        public Vector2d SampleArcLength(double a)
        {
            double t = BaseCurveUtil.FindTByArcLength(this, a);
            return BaseCurveUtil.SampleT(this, t);
        }


        /// <summary>
        /// Points and tangents are reversed in order, and the tangent vectors are negated.
        /// </summary>
        public void Reverse()
        {
            // Reversing the order alone would leave each tangent pointing against the new
            // direction of travel; negating them keeps the same shape traced backward.
            Array.Reverse(Points);
            Array.Reverse(Tangents);
            for (var i = 0; i < Tangents.Length; i++)
                Tangents[i] = -Tangents[i];
        }

        public IParametricCurve2d Clone()
        {
            return new HermiteSpline2d((Vector2d[])Points.Clone(),
                (Vector2d[])Tangents.Clone(), is_closed);
        }

        public void Transform(ITransform2 xform)
        {
            for (var i = 0; i < Points.Length; i++)
            {
                Points[i] = xform.TransformP(Points[i]);
                // Tangents are directions, so they go through TransformV and are not shifted by
                // any translation.
                Tangents[i] = xform.TransformV(Tangents[i]);
            }
        }

        /// <summary>
        /// Returns segment boundaries as fractions i/maxSeg, for example 0, 1/3, 2/3 and 1 for
        /// three segments; a closed spline has one more segment.
        /// </summary>
        public List<double> GetParamIntervals()
        {
            var intervals = new List<double>();
            var MaxSeg = is_closed ? PointsCount : PointsCount - 1;
            for (int i = 0; i <= MaxSeg; i++)
                intervals.Add(i / (double)MaxSeg);
            return intervals;
        }

        public List<double> GetContinuousParamIntervals()
        {
            return GetParamIntervals();
        }
    }
}
