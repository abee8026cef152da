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

        public Transform ComputeDerivatives(double parameter, bool normalized)
        {
            double t = normalized ? ComputeRawParameter(parameter) : parameter;
            double h = 1e-6 * Math.Max(1, Math.Abs(EndParameter - StartParameter));
            var derivative = (PointAt(t + h) - PointAt(t - h)) / (2 * h);
            var transform = Transform.CreateTranslation(PointAt(t));
            transform.BasisX = derivative;
            return transform;
        }

        public Curve Clone() => CreateTransformed(Transform.Identity);

        public double ComputeNormalizedParameter(double rawParameter) => (rawParameter - StartParameter) / (EndParameter - StartParameter);

        public double ComputeRawParameter(double normalizedParameter) => StartParameter + normalizedParameter * (EndParameter - StartParameter);

        public Curve CreateOffset(double offsetDist, XYZ referenceVector)
        {
            var tangent = ComputeDerivatives(0.5, true).BasisX.Normalize();
            return CreateTransformed(Transform.CreateTranslation(tangent.CrossProduct(referenceVector).Normalize() * offsetDist));
        }

        public abstract Curve CreateReversed();

        public abstract Curve CreateTransformed(Transform transform);

        public double Distance(XYZ point) => Project(point).Distance;

        public XYZ Evaluate(double parameter, bool normalized) => PointAt(normalized ? ComputeRawParameter(parameter) : parameter);

        public double GetEndParameter(int index) => index == 0 ? StartParameter : EndParameter;

        public double GetEndPointParameter(int index) => GetEndParameter(index);

        public XYZ GetEndPoint(int index) => PointAt(index == 0 ? StartParameter : EndParameter);

        public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out _);

        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = new IntersectionResultArray();
            var first = Tessellate();
            var second = curve.Tessellate();
            for (int i = 0; i < first.Count - 1; i++)
                for (int j = 0; j < second.Count - 1; j++)
                {
                    var point = SegmentIntersection(first[i], first[i + 1], second[j], second[j + 1]);
                    if (point != null && !resultArray.Any(r => r.XYZPoint.IsAlmostEqualTo(point, 1e-9)))
                        resultArray.Append(new IntersectionResult { XYZPoint = point, Parameter = Project(point).Parameter });
                }
            return resultArray.IsEmpty ? SetComparisonResult.Disjoint : SetComparisonResult.Overlap;
        }

        public CurveIntersectResult Intersect(Curve curve, CurveIntersectResultOption option)
        {
            var result = Intersect(curve, out IntersectionResultArray points);
            return new CurveIntersectResult(result, points.Select(p => new CurveOverlapPoint(p.XYZPoint, p.Parameter, curve.Project(p.XYZPoint).Parameter)));
        }

        public bool IsBound { get; protected set; } = true;

        public virtual bool IsCyclic => false;

        public abstract double Length { get; }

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

        public void MakeBound(double startParameter, double endParameter)
        {
            StartParameter = startParameter;
            EndParameter = endParameter;
            IsBound = true;
        }

        public void MakeUnbound() => IsBound = false;

        private static XYZ SegmentIntersection(XYZ a, XYZ b, XYZ c, XYZ d)
        {
            XYZ r = b - a, s = d - c;
            var n = r.CrossProduct(s);
            double nn = n.DotProduct(n);
            if (nn < 1e-18)
                return null;
            double t = (c - a).CrossProduct(s).DotProduct(n) / nn;
            double u = (c - a).CrossProduct(r).DotProduct(n) / nn;
            if (t < -1e-9 || t > 1 + 1e-9 || u < -1e-9 || u > 1 + 1e-9)
                return null;
            XYZ p = a + r * t, q = c + s * u;
            return p.DistanceTo(q) < 1e-6 ? p : null;
        }

        public virtual IList<XYZ> Tessellate() => new List<XYZ> { GetEndPoint(0), GetEndPoint(1) };
    }
}
