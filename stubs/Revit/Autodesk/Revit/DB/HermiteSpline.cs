// Stand-in for the host (Revit API): a spline through its control points, evaluated piecewise between them.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class HermiteSpline : Curve
    {
        private readonly List<XYZ> _points;

        private HermiteSpline(IList<XYZ> controlPoints, bool periodic)
        {
            _points = controlPoints.ToList();
            IsPeriodic = periodic;
            StartParameter = 0;
            EndParameter = 1;
        }

        public IList<XYZ> ControlPoints => _points.ToList();

        public static HermiteSpline Create(IList<XYZ> controlPoints, bool periodic)
        {
            if (controlPoints == null || controlPoints.Count < 2)
                throw new Autodesk.Revit.Exceptions.ArgumentException("A spline needs at least two control points.");
            return new HermiteSpline(controlPoints, periodic);
        }

        public override Curve CreateReversed() => new HermiteSpline(Enumerable.Reverse(_points).ToList(), IsPeriodic);

        public override Curve CreateTransformed(Transform transform) => new HermiteSpline(_points.Select(transform.OfPoint).ToList(), IsPeriodic);

        public bool IsPeriodic { get; }

        public override double Length => Enumerable.Range(1, _points.Count - 1).Sum(i => _points[i - 1].DistanceTo(_points[i]));

        protected override XYZ PointAt(double parameter)
        {
            double target = parameter * Length, walked = 0;
            for (int i = 1; i < _points.Count; i++)
            {
                double segment = _points[i - 1].DistanceTo(_points[i]);
                if (walked + segment >= target || i == _points.Count - 1)
                    return segment < 1e-12 ? _points[i] : _points[i - 1] + (_points[i] - _points[i - 1]) * ((target - walked) / segment);
                walked += segment;
            }
            return _points[0];
        }

        public override IList<XYZ> Tessellate() => _points.ToList();
    }
}
