// Stand-in for the host (Revit API): a smooth curve through points; this stand-in runs straight from point to point, and a periodic one closes back to its first point.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class HermiteSpline : Curve
    {
        private readonly IList<XYZ> _points;

        private HermiteSpline(IList<XYZ> points)
        {
            _points = points.ToList();
            StartParameter = 0;
            EndParameter = _points.Count - 1;
        }

        public static HermiteSpline Create(IList<XYZ> controlPoints, bool periodic) =>
            new HermiteSpline(periodic ? controlPoints.Concat(new[] { controlPoints[0] }).ToList() : controlPoints) { IsPeriodic = periodic };

        /// <summary>The stand-in's splines pass through their control points; the end tangents are kept.</summary>
        public static HermiteSpline Create(IList<XYZ> controlPoints, bool periodic, HermiteSplineTangents tangents) => new HermiteSpline(controlPoints) { Tangents = tangents };

        /// <summary>Stand-in only: the end tangents it was created with.</summary>
        public HermiteSplineTangents Tangents { get; private set; }

        public IList<XYZ> ControlPoints => _points.ToList();

        public override Curve CreateReversed() => new HermiteSpline(_points.Reverse().ToList());

        public override Curve CreateTransformed(Transform transform) => new HermiteSpline(_points.Select(transform.OfPoint).ToList());

        public bool IsPeriodic { get; private set; }

        public override double Length => Enumerable.Range(1, _points.Count - 1).Sum(i => _points[i].DistanceTo(_points[i - 1]));

        protected override XYZ PointAt(double parameter)
        {
            var i = System.Math.Max(0, System.Math.Min((int)System.Math.Floor(parameter), _points.Count - 2));
            return _points[i] + (_points[i + 1] - _points[i]) * (parameter - i);
        }

        public override IList<XYZ> Tessellate() => _points.ToList();
    }
}
