// Stand-in for geometry3Sharp (g3): a rational B-spline plane curve over t from 0 to 1, with uniform knots
// clamped at the ends (open) and evaluated by de Boor's algorithm; its length is measured on 128 samples.
using System;
using System.Linq;

namespace g3
{
    public class NURBSCurve2 : IParametricCurve2d
    {
        private Vector2d[] points;
        private double[] weights;
        private readonly int degree;
        private readonly bool loop;
        private const int Samples = 128;

        public NURBSCurve2(int numCtrlPoints, Vector2d[] ctrlPoint, double[] ctrlWeight, int degree, bool loop, bool open)
        {
            if (numCtrlPoints < degree + 1 || degree < 1)
                throw new ArgumentException("NURBSCurve2: needs at least degree + 1 control points");
            points = ctrlPoint.Take(numCtrlPoints).ToArray();
            weights = ctrlWeight.Take(numCtrlPoints).ToArray();
            this.degree = degree;
            this.loop = loop;
        }

        public int Degree => degree;

        public bool IsClosed => loop;

        public bool HasArcLength => true;

        public bool IsTransformable => true;

        public double ParamLength => 1;

        public double ArcLength
        {
            get
            {
                double length = 0;
                for (int i = 0; i < Samples; i++)
                    length += SampleT((double)i / Samples).Distance(SampleT((double)(i + 1) / Samples));
                return length;
            }
        }

        public IParametricCurve2d Clone() => new NURBSCurve2(points.Length, (Vector2d[])points.Clone(), (double[])weights.Clone(), degree, loop, true);

        public void Reverse()
        {
            Array.Reverse(points);
            Array.Reverse(weights);
        }

        public Vector2d SampleT(double t)
        {
            int n = points.Length - 1, p = degree;
            t = Math.Max(0, Math.Min(1, t));
            // Clamped uniform knots: p+1 zeros, inner knots evenly spread, p+1 ones.
            double Knot(int i) => i <= p ? 0 : i > n ? 1 : (double)(i - p) / (n - p + 1);
            int k = p;
            while (k < n && t >= Knot(k + 1)) k++;

            var d = new double[p + 1, 3];
            for (int j = 0; j <= p; j++)
            {
                var w = weights[k - p + j];
                d[j, 0] = points[k - p + j].x * w;
                d[j, 1] = points[k - p + j].y * w;
                d[j, 2] = w;
            }
            for (int r = 1; r <= p; r++)
                for (int j = p; j >= r; j--)
                {
                    double left = Knot(j + k - p), right = Knot(j + 1 + k - r);
                    double alpha = right - left == 0 ? 0 : (t - left) / (right - left);
                    for (int c = 0; c < 3; c++)
                        d[j, c] = (1 - alpha) * d[j - 1, c] + alpha * d[j, c];
                }
            return new Vector2d(d[p, 0] / d[p, 2], d[p, 1] / d[p, 2]);
        }

        public Vector2d TangentT(double t)
        {
            double h = 1e-6;
            return (SampleT(Math.Min(1, t + h)) - SampleT(Math.Max(0, t - h))).Normalized;
        }

        public Vector2d SampleArcLength(double a)
        {
            double walked = 0;
            var previous = SampleT(0);
            for (int i = 1; i <= Samples; i++)
            {
                var next = SampleT((double)i / Samples);
                double segment = previous.Distance(next);
                if (walked + segment >= a && segment > 0)
                    return previous + (next - previous) * ((a - walked) / segment);
                walked += segment;
                previous = next;
            }
            return previous;
        }

        public void Transform(ITransform2 xform) => points = points.Select(xform.TransformP).ToArray();
    }
}
