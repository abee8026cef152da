/*
 * Chains a sequence of curves into one path measured by cumulative length and answers point and
 * tangent queries along it. _params holds running totals starting at 0, so curve i covers the
 * range from _params[i] to _params[i+1]. Evaluate and GetTangentDirection map a distance to a
 * curve and a local parameter, while EvaluateByX intersects the curves with a vertical line
 * instead. It can be built from CivilCurve objects, which are then used for transformation, or
 * from plain curves. IsValid requires at least one curve and closed gaps between neighbours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using ShapeByTopography.Entitites.CurveIntersectorNS; // the civil tool's CurveIntersector is 124's (the same IntersectEnv)

namespace InsertCivilData.Entities.MultiCurveNS
{
    internal class MultiCurve : IMultiCurve
    {
        private readonly IList<Curve> _curves;
        private readonly IList<double> _params;
        private readonly IList<CivilCurve> _civilCurves;
        public MultiCurve(IList<CivilCurve> iniCivilCurves, MultiCurveType type)
        {
            // Curves and civil curves are kept in the same order, so index i refers to the same
            // segment in both lists.
            _curves = iniCivilCurves.Select(s => s.Curve).ToList();
            _params = InitParams(_curves);
            Type = type;
            _civilCurves = iniCivilCurves;

        }

        public MultiCurve(IList<Curve> curves, MultiCurveType type)
        {
            _curves = curves;
            _params = InitParams(_curves);
            Type = type;
            _civilCurves = new List<CivilCurve>();
        }
        public MultiCurveType Type { get; }

        public IMultiCurve CreateTransformed(Transform transform)
        {
            // Built from plain curves, so the raw curves are transformed directly and any null
            // entries stay null.
            if (_civilCurves.Count == 0)
            {
                return new MultiCurve(_curves.Select(c => c?.CreateTransformed(transform)).ToList(), Type);
            }

            return new MultiCurve(_civilCurves.Select(s => s.CreateTransformed(transform)).ToList(), Type);

        }
        public IList<CivilCurve> GetCivilCurves()
        {
            return _civilCurves;
        }

        public XYZ EvaluateByX(double param)
        {
            // The parameter is used as an X coordinate: a line through (x, 0, 0) along Z is
            // intersected with each curve in turn, and the first hit is returned.
            Line verticalLine = Line.CreateUnbound(new XYZ(AdjustParam(param), 0, 0), XYZ.BasisZ);

            foreach (var curve in _curves)
            {
                var intersection = global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(verticalLine, curve).FirstOrDefault();

                if (intersection != null)
                {
                    return intersection;
                }
            }

            return null;
        }
        /// <summary>
        /// For segment lengths 10 and 5 the result is [0, 10, 15], one entry longer than the curve
        /// list.
        /// </summary>
        private IList<double> InitParams(IList<Curve> civilCurves)
        {
            var result = new List<double>() { 0 };

            foreach (var keyValue in civilCurves)
            {
                double previous = result.Last();

                result.Add(keyValue.Length + previous);
            }

            return result;
        }
        public XYZ Evaluate(double param)
        {
            double finParam = AdjustParam(param);

            // The first running total above the parameter marks the end of the containing segment.
            // With [0, 10, 15] and 12, the total 15 at index 2 is picked, so the segment is 1 and
            // the local offset is 2. For a parameter past the end, the default tuple has index 0
            // and the result is null.
            var pair = _params.Select((s, index) => (s, index)).FirstOrDefault(x => x.s > finParam);

            int nearstClosePointIndex = pair.index - 1;

            if (nearstClosePointIndex == -1)
            {
                return null;
            }

            var curveFind = _curves[nearstClosePointIndex];

            if (curveFind == null)
            {
                return null;
            }

            if (curveFind is Arc arc)
            {
                double diff1 = finParam - _params[nearstClosePointIndex];

                // An arc's parameter is an angle, so the length along it is divided by the radius;
                // for a line the length offset is used directly.
                double paramLocal1 = diff1 / arc.Radius;

                return curveFind.Evaluate(curveFind.GetEndParameter(0) + paramLocal1, false);
            }

            double diff = finParam - _params[nearstClosePointIndex];
            return curveFind.Evaluate(curveFind.GetEndParameter(0) + diff, false);
        }

        /// <summary>
        /// Distances within 0.001 of either end are moved 0.00001 inside the path. With [0, 10,
        /// 15], 15 becomes 14.99999 and lands on the last segment instead of falling past it.
        /// </summary>
        private double AdjustParam(double param)
        {
            if (Math.Abs(_params.First() - param) < 0.001)
            {
                return _params.First() + 0.00001;
            }

            if (Math.Abs(_params.Last() - param) < 0.001)
            {
                return _params.Last() - 0.00001;
            }

            if (Type.Equals(MultiCurveType.Profile) && Math.Abs(param - _params.Last()) < 0.001)
            {
                return _params.Last() - 0.00001;
            }

            if (Type.Equals(MultiCurveType.Profile) && Math.Abs(param - _params.First()) < 0.001)
            {
                return _params.First() + 0.00001;
            }

            return param;
        }

        /// <summary>
        /// False when all curves are null, including the empty multicurve from CreateInvalid.
        /// </summary>
        public bool IsValid()
        {
            bool isNoNull = _curves.Any(x => x != null);

            return isNoNull && IsValidCurveLoop();
        }

        /// <summary>
        /// Finds the segment and local parameter the same way Evaluate does, then returns the
        /// normalized first derivative there.
        /// </summary>
        public XYZ GetTangentDirection(double param)
        {
            double finParam = AdjustParam(param);

            var firstPair = _params.Select((s, index) => (s, index)).FirstOrDefault(x => x.s > finParam);

            int nearstClosePointIndex = firstPair.index - 1;

            if (nearstClosePointIndex == -1)
            {
                return null;
            }

            var curveFind = _curves[nearstClosePointIndex];

            if (curveFind == null)
            {
                return null;
            }

            if (curveFind is Arc arc)
            {
                double diff1 = finParam - _params[nearstClosePointIndex];

                double paramLocal = diff1 / arc.Radius;

                return curveFind.ComputeDerivatives(curveFind.GetEndParameter(0) + paramLocal, false).BasisX.Normalize();
            }

            double diff = finParam - _params[nearstClosePointIndex];
            return curveFind.ComputeDerivatives(curveFind.GetEndParameter(0) + diff, false).BasisX.Normalize();
        }

        public IList<Curve> GetCurves()
        {
            return _curves;
        }

        /// <summary>
        /// Neighbouring ends farther apart than 0.0001 make the path invalid; a pair where either
        /// curve is null is skipped.
        /// </summary>
        private bool IsValidCurveLoop()
        {
            for (int i = 0; i < _curves.Count - 1; i++)
            {
                var currEnd = _curves[i]?.GetEndPoint(1);
                if (currEnd != null)
                {
                    var nextStart = _curves[i + 1]?.GetEndPoint(0);

                    if (nextStart != null)
                    {
                        double distance = currEnd.DistanceTo(nextStart);

                        if (distance > 0.0001)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Has no curves at all, so IsValid returns false.
        /// </summary>
        public static IMultiCurve CreateInvalid()
        {
            return new MultiCurve(new List<CivilCurve>(), MultiCurveType.Alignment);
        }
    }
}
