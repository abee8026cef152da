// Stand-in for the host (Revit API): a spline by control points and weights; this stand-in runs straight from point to point, as HermiteSpline does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class NurbSpline : Curve
    {
        private readonly IList<XYZ> _points;
        private readonly IList<double> _weights;

        private NurbSpline(IList<XYZ> points, IList<double> weights)
        {
            _points = points.ToList();
            _weights = weights.ToList();
            StartParameter = 0;
            EndParameter = _points.Count - 1;
        }

        public static Curve CreateCurve(IList<XYZ> controlPoints, IList<double> weights) => new NurbSpline(controlPoints, weights);

        /// <summary>The spline of the degree and knots through its control points (the stand-in keeps the control polygon).</summary>
        public static Curve CreateCurve(int degree, IList<double> knots, IList<XYZ> controlPoints) => new NurbSpline(controlPoints, controlPoints.Select(p => 1.0).ToList());

        public static Curve CreateCurve(int degree, IList<double> knots, IList<XYZ> controlPoints, IList<double> weights) => new NurbSpline(controlPoints, weights);

        /// <summary>The spline of a Hermite spline, through the same points.</summary>
        public static NurbSpline Create(HermiteSpline hermiteSpline) => new NurbSpline(hermiteSpline.ControlPoints, hermiteSpline.ControlPoints.Select(p => 1.0).ToList());

        public override Curve CreateReversed() => new NurbSpline(_points.Reverse().ToList(), _weights.Reverse().ToList());

        public override Curve CreateTransformed(Transform transform) => new NurbSpline(_points.Select(transform.OfPoint).ToList(), _weights);

        public IList<XYZ> CtrlPoints => _points.ToList();

        /// <summary>The stand-in's splines are cubic.</summary>
        public int Degree => 3;

        /// <summary>A clamped uniform knot vector for the control points and degree.</summary>
        public IList<double> Knots
        {
            get
            {
                int n = _points.Count, p = Math.Min(Degree, Math.Max(1, n - 1));
                var knots = new List<double>();
                for (int i = 0; i <= p; i++) knots.Add(0);
                for (int i = 1; i < n - p; i++) knots.Add((double)i / (n - p));
                for (int i = 0; i <= p; i++) knots.Add(1);
                return knots;
            }
        }

        public override double Length => Enumerable.Range(1, _points.Count - 1).Sum(i => _points[i].DistanceTo(_points[i - 1]));

        protected override XYZ PointAt(double parameter)
        {
            var i = System.Math.Min((int)System.Math.Floor(parameter), _points.Count - 2);
            return _points[i] + (_points[i + 1] - _points[i]) * (parameter - i);
        }

        public override IList<XYZ> Tessellate() => _points.ToList();

        public IList<double> Weights => _weights.ToList();
    }
}
