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

        public Transform ComputeDerivatives(double parameter, bool normalized)
        {
            double t = normalized ? ComputeRawParameter(parameter) : parameter;
            double h = 1e-6 * Math.Max(1, Math.Abs(EndParameter - StartParameter));
            var derivative = (PointAt(t + h) - PointAt(t - h)) / (2 * h);
            var transform = Transform.CreateTranslation(PointAt(t));
            transform.BasisX = derivative;
            return transform;
        }

        /// <summary>The closest points between the two curves' straight pieces; a line not held to its bounds reaches far beyond them.</summary>
        public void ComputeClosestPoints(Curve otherCurve, bool withinFirstCurveBounds, bool withinSecondCurveBounds, bool returnAllSolutions, out IList<ClosestPointsPairBetweenTwoCurves> resultList)
        {
            var mine = Pieces(this, withinFirstCurveBounds);
            var other = Pieces(otherCurve, withinSecondCurveBounds);
            XYZ best = null, bestOther = null;
            double bestDistance = double.MaxValue;
            for (var i = 0; i + 1 < mine.Count; i++)
                for (var j = 0; j + 1 < other.Count; j++)
                {
                    var (onP, onQ) = ClosestOnSegments(mine[i], mine[i + 1], other[j], other[j + 1]);
                    if (onP.DistanceTo(onQ) < bestDistance)
                    {
                        bestDistance = onP.DistanceTo(onQ);
                        best = onP;
                        bestOther = onQ;
                    }
                }
            resultList = new List<ClosestPointsPairBetweenTwoCurves>();
            if (best != null)
                resultList.Add(new ClosestPointsPairBetweenTwoCurves { Distance = bestDistance, XYZPointOnFirstCurve = best, XYZPointOnSecondCurve = bestOther });
        }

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

        public double GetEndPointParameter(int index) => GetEndParameter(index);

        public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out _);

        /// <summary>Meets the two curves' straight pieces; touching pieces count as meeting. An unbound line is met along its
        /// whole length (here: the stretch that spans the other curve).</summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = new IntersectionResultArray();
            var mine = Pieces(curve);
            var other = curve.Pieces(this);
            for (var i = 0; i + 1 < mine.Count; i++)
                for (var j = 0; j + 1 < other.Count; j++)
                {
                    var hit = SegmentsMeet(mine[i], mine[i + 1], other[j], other[j + 1]);
                    if (hit != null && !resultArray.Cast<IntersectionResult>().Any(r => r.XYZPoint.IsAlmostEqualTo(hit, 1e-9)))
                        resultArray.Append(new IntersectionResult { XYZPoint = hit, Parameter = Project(hit).Parameter, UVPoint = new UV(ParameterOf(hit), curve.ParameterOf(hit)), Distance = 0 });
                }
            return resultArray.Size > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }

        /// <summary>The points of the curve's straight pieces; for an unbound line, the stretch of it over which the other
        /// curve's points lie, a little longer at both ends.</summary>
        private IList<XYZ> Pieces(Curve other)
        {
            if (IsBound || !(this is Line line))
                return Tessellate();
            var along = other.Tessellate().Select(p => (p - line.Origin).DotProduct(line.Direction)).ToList();
            return new List<XYZ> { PointAt(along.Min() - 1), PointAt(along.Max() + 1) };
        }

        public CurveIntersectResult Intersect(Curve curve, CurveIntersectResultOption option)
        {
            SetComparisonResult result = Intersect(curve, out IntersectionResultArray points);
            return new CurveIntersectResult(result, points.Select(p => new CurveOverlapPoint(p.XYZPoint)).ToList());
        }

        public bool IsBound { get; protected set; } = true;

        /// <summary>The stand-in's curves are never read-only.</summary>
        public bool IsReadOnly => false;

        public bool IsCyclic => this is Arc || this is Ellipse;

        /// <summary>An unbound cyclic curve, or a bound one whose ends meet.</summary>
        public bool IsClosed => IsBound ? GetEndPoint(0).IsAlmostEqualTo(GetEndPoint(1)) : IsCyclic;

        public abstract double Length { get; }

        /// <summary>The parameter length of one turn of a cyclic curve (2π for arcs and ellipses); 0 for others.</summary>
        public double Period => IsCyclic ? 2 * Math.PI : 0;

        public void MakeBound(double startParameter, double endParameter)
        {
            StartParameter = startParameter;
            EndParameter = endParameter;
            IsBound = true;
        }

        public void MakeUnbound()
        {
            IsBound = false;
            StartParameter = IsCyclic ? 0 : -1e6;
            EndParameter = IsCyclic ? 2 * Math.PI : 1e6;
        }

        /// <summary>The parameter of a point on the curve: exact on a line, else the projection's.</summary>
        private double ParameterOf(XYZ point) => this is Line line ? (point - line.Origin).DotProduct(line.Direction) : Project(point).Parameter;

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

        public void SetGraphicsStyleId(ElementId id) => GraphicsStyleId = id;

        private static IList<XYZ> Pieces(Curve curve, bool withinBounds)
        {
            if (withinBounds || !(curve is Line line))
                return curve.Tessellate();
            return new List<XYZ> { line.GetEndPoint(0) - line.Direction * 1e4, line.GetEndPoint(1) + line.Direction * 1e4 };
        }

        private static (XYZ, XYZ) ClosestOnSegments(XYZ p1, XYZ p2, XYZ q1, XYZ q2)
        {
            XYZ d1 = p2 - p1, d2 = q2 - q1, r = p1 - q1;
            double a = d1.DotProduct(d1), e = d2.DotProduct(d2), f = d2.DotProduct(r), c = d1.DotProduct(r), b = d1.DotProduct(d2);
            double denominator = a * e - b * b;
            double s = denominator > 1e-18 ? Math.Max(0, Math.Min(1, (b * f - c * e) / denominator)) : 0;
            double t = e > 1e-18 ? (b * s + f) / e : 0;
            if (t < 0) { t = 0; s = a > 1e-18 ? Math.Max(0, Math.Min(1, -c / a)) : 0; }
            else if (t > 1) { t = 1; s = a > 1e-18 ? Math.Max(0, Math.Min(1, (b - c) / a)) : 0; }
            return (p1 + d1 * s, q1 + d2 * t);
        }

        private static XYZ SegmentsMeet(XYZ p1, XYZ p2, XYZ q1, XYZ q2)
        {
            // Closest points of the two segments; they meet when those are within 1e-9.
            XYZ d1 = p2 - p1, d2 = q2 - q1, r = p1 - q1;
            double a = d1.DotProduct(d1), e = d2.DotProduct(d2), f = d2.DotProduct(r), c = d1.DotProduct(r), b = d1.DotProduct(d2);
            double denominator = a * e - b * b;
            double s = denominator > 1e-18 ? Math.Max(0, Math.Min(1, (b * f - c * e) / denominator)) : 0;
            double t = e > 1e-18 ? (b * s + f) / e : 0;
            if (t < 0) { t = 0; s = a > 1e-18 ? Math.Max(0, Math.Min(1, -c / a)) : 0; }
            else if (t > 1) { t = 1; s = a > 1e-18 ? Math.Max(0, Math.Min(1, (b - c) / a)) : 0; }
            XYZ onP = p1 + d1 * s, onQ = q1 + d2 * t;
            return onP.DistanceTo(onQ) < 1e-9 ? onP : null;
        }

        public virtual IList<XYZ> Tessellate() => new List<XYZ> { GetEndPoint(0), GetEndPoint(1) };
    }
}
