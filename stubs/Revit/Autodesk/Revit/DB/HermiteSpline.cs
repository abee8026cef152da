// Stand-in for the host (Revit API): a spline through control points, evaluated as the polyline through them.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class HermiteSpline : Curve
    {
        private HermiteSpline(IList<XYZ> controlPoints)
        {
            ControlPoints = controlPoints.ToList();
            StartParameter = 0;
            EndParameter = 1;
        }

        public IList<XYZ> ControlPoints { get; }

        public static HermiteSpline Create(IList<XYZ> controlPoints, bool periodic) => new HermiteSpline(controlPoints);

        public override Curve CreateReversed() => new HermiteSpline(ControlPoints.Reverse().ToList());

        public override Curve CreateTransformed(Transform transform) => new HermiteSpline(ControlPoints.Select(transform.OfPoint).ToList());

        public override double Length => Enumerable.Range(1, ControlPoints.Count - 1).Sum(i => ControlPoints[i - 1].DistanceTo(ControlPoints[i]));

        protected override XYZ PointAt(double parameter)
        {
            double target = Length * parameter, walked = 0;
            for (int i = 1; i < ControlPoints.Count; i++)
            {
                double step = ControlPoints[i - 1].DistanceTo(ControlPoints[i]);
                if (walked + step >= target && step > 0)
                    return ControlPoints[i - 1] + (ControlPoints[i] - ControlPoints[i - 1]) * ((target - walked) / step);
                walked += step;
            }
            return ControlPoints.Last();
        }

        public override IList<XYZ> Tessellate() => ControlPoints.ToList();
    }
}
