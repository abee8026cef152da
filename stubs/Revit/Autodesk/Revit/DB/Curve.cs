// Stand-in for the host (Revit API): a curve between two parameters, computed for real by its subclasses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class Curve : GeometryObject
    {
        protected double StartParameter;
        protected double EndParameter;

        public double ApproximateLength => Length;

        public Curve Clone() => CreateTransformed(Transform.Identity);

        public double ComputeNormalizedParameter(double rawParameter) => (rawParameter - StartParameter) / (EndParameter - StartParameter);

        public double ComputeRawParameter(double normalizedParameter) => StartParameter + normalizedParameter * (EndParameter - StartParameter);

        public Curve CreateOffset(double offsetDist, XYZ referenceVector)
        {
            XYZ tangent = (GetEndPoint(1) - GetEndPoint(0)).Normalize();
            return CreateTransformed(Transform.CreateTranslation(tangent.CrossProduct(referenceVector).Normalize() * offsetDist));
        }

        public abstract Curve CreateReversed();

        public abstract Curve CreateTransformed(Transform transform);

        public double Distance(XYZ point) => Project(point).Distance;

        public XYZ Evaluate(double parameter, bool normalized) => PointAt(normalized ? ComputeRawParameter(parameter) : parameter);

        public double GetEndParameter(int index) => index == 0 ? StartParameter : EndParameter;

        public XYZ GetEndPoint(int index) => PointAt(index == 0 ? StartParameter : EndParameter);

        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = new IntersectionResultArray();
            IList<XYZ> a = Tessellate(), b = curve.Tessellate();
            for (int i = 0; i + 1 < a.Count; i++)
                for (int j = 0; j + 1 < b.Count; j++)
                {
                    XYZ u = a[i + 1] - a[i], v = b[j + 1] - b[j], w = a[i] - b[j];
                    double uu = u.DotProduct(u), uv = u.DotProduct(v), vv = v.DotProduct(v), uw = u.DotProduct(w), vw = v.DotProduct(w);
                    double d = uu * vv - uv * uv;
                    if (Math.Abs(d) < 1e-12) continue;
                    double s = (uv * vw - vv * uw) / d, t = (uu * vw - uv * uw) / d;
                    if (s < -1e-9 || s > 1 + 1e-9 || t < -1e-9 || t > 1 + 1e-9) continue;
                    XYZ p = a[i] + u * s;
                    if (p.DistanceTo(b[j] + v * t) > 1e-6 || resultArray.Exists(r => r.XYZPoint.IsAlmostEqualTo(p))) continue;
                    resultArray.Add(new IntersectionResult { XYZPoint = p });
                }
            return resultArray.Count > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }

        public CurveIntersectResult Intersect(Curve curve, CurveIntersectResultOption option)
        {
            SetComparisonResult result = Intersect(curve, out IntersectionResultArray points);
            return new CurveIntersectResult(result, points.Select(p => new CurveOverlapPoint(p.XYZPoint)).ToList());
        }

        public bool IsBound { get; protected set; } = true;

        public bool IsCyclic => this is Arc || this is Ellipse;

        public abstract double Length { get; }

        public void MakeUnbound()
        {
            IsBound = false;
            StartParameter = IsCyclic ? 0 : -1e6;
            EndParameter = IsCyclic ? 2 * Math.PI : 1e6;
        }

        protected abstract XYZ PointAt(double parameter);

        public IntersectionResult Project(XYZ point)
        {
            // Samples the curve, then refines around the nearest sample.
            const int samples = 64;
            double best = StartParameter, bestDistance = double.MaxValue;
            double step = (EndParameter - StartParameter) / samples;
            for (int i = 0; i <= samples; i++)
            {
                double t = StartParameter + i * step;
                double d = PointAt(t).DistanceTo(point);
                if (d < bestDistance)
                {
                    best = t;
                    bestDistance = d;
                }
            }
            double low = Math.Max(StartParameter, best - step), high = Math.Min(EndParameter, best + step);
            for (int i = 0; i < 60; i++)
            {
                double a = low + (high - low) / 3, b = high - (high - low) / 3;
                if (PointAt(a).DistanceTo(point) < PointAt(b).DistanceTo(point))
                    high = b;
                else
                    low = a;
            }
            best = (low + high) / 2;
            XYZ nearest = PointAt(best);
            return new IntersectionResult { Parameter = best, XYZPoint = nearest, Distance = nearest.DistanceTo(point) };
        }

        public Reference Reference { get; set; }

        public virtual IList<XYZ> Tessellate() => new List<XYZ> { GetEndPoint(0), GetEndPoint(1) };
    }
}
