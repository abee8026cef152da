/*
 * Produces the local points of a cubic-parabola transition, y = k·x³ with k = 1/(6·R·L), from an
 * XML node or from a given radius and length. The end abscissa comes from the TotalX attribute
 * when present. Otherwise it is found by sampling the arc length s(x) = ∫₀ˣ √(1 + 9k²t⁴) dt
 * numerically, fitting a Hermite spline through the (x, s) samples and intersecting it with the
 * line s = L. The base class then mirrors, rotates and places these points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Autodesk.Revit.DB;
using ShapeByTopography.Entitites.CurveIntersectorNS; // the civil tool's CurveIntersector is 124's (the same IntersectEnv)
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.TransitionCreationFactoryNS;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralFactoryNS
{
    internal class CubicParabolaSpiralFactory : SpiralFactory
    {
        /// <summary>
        /// Abscissa where the curve ends; while null, AreParametersValid fails and GetIniPoints
        /// returns no points.
        /// </summary>
        private readonly double? _totalX;
        /// <summary>
        /// Set only by CalculateTotalX and read by CalculateValue, so it must be assigned before
        /// any integration runs.
        /// </summary>
        private double _k;


        /// <summary>
        /// Leaves the remaining fields null when radius or length is missing; a TotalX attribute
        /// from the node takes precedence over the computed value.
        /// </summary>
        public CubicParabolaSpiralFactory(XmlNode node) : base(node)
        {
            _radius = GetRadius();
            if (!_radius.HasValue) return;
            _length = GetLength();
            if (!_length.HasValue) return;
            _totalX = GetTotalX() ?? CalculateTotalX();
        }


        public CubicParabolaSpiralFactory(double radius, double length)
        {
            _radius = radius;
            _length = length;
            _totalX = CalculateTotalX();
        }


        public override SpiralType SpiralType => SpiralType.CubicParabola;


        private double? CalculateTotalX()
        {
            if (!_radius.HasValue || !_length.HasValue) return null;
            // Example: R = 100 and L = 50 give k = 1/30000.
            _k = 1 / (6 * _radius.Value * _length.Value);

            var points = new List<XYZ>();

            // Since s(x) ≥ x, the point where s equals L lies at x ≤ L, so sampling up to 2L keeps
            // the crossing inside the spline.
            var maxParam = 2 * _length.Value;
            const int rootParts = 100;

            // 101 samples with a step of 2L/100; for L = 50 the step is 1.
            for (int i = 0; i < rootParts + 1; i++)
            {
                var param = i * (maxParam / rootParts);
                // The Y coordinate holds the arc length up to param, not the curve's ordinate.
                var y = CalculateIntegral(0, param, CalculateValue);
                points.Add(new XYZ(param, y, 0));
            }

            var hermite = CreateHermite(points);
            if (hermite == null) return null;

            // A horizontal line at Y = L, so its crossing with the spline gives the x whose arc
            // length equals L.
            var xLine = Line.CreateUnbound(
                new XYZ(0, _length.Value, 0),
                XYZ.BasisX);

            var roots = global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(hermite, xLine);
            // Only the first intersection is used; no intersection leaves TotalX null.
            var result = roots.FirstOrDefault();
            if (result == null) return null;

            return result.X;
        }


        private double CalculateValue(double param)
        {
            // √(1 + (3kx²)²), which is √(1 + y′²) for y = kx³.
            return Math.Pow(1 + 9 * Math.Pow(_k, 2) * Math.Pow(param, 4), 0.5);
        }


        private Curve CreateHermite(List<XYZ> points)
        {
            try
            {
                return HermiteSpline.Create(points, false);
            }
            catch
            {
                return null;
            }
        }


        public override IList<XYZ> GetIniPoints()
        {
            var points = new List<XYZ>();
            if (!AreParametersValid()) return points;
            const int quotation = 1000;
            // Computed locally because _k stays 0 when TotalX came from the node.
            var k = 1 / (6 * _radius.Value * _length.Value);

            for (int i = 0; i < quotation + 1; i++)
            {
                // The last sample uses _totalX directly rather than i·_totalX/1000, so the curve
                // ends exactly there.
                var x = i == quotation ?_totalX.Value : i * _totalX.Value / quotation;

                var y = k * Math.Pow(x, 3);
                var point = new XYZ(x, y, 0);
                points.Add(point);
            }

            return points;
        }


        private bool AreParametersValid()
        {
            return _radius.HasValue && _length.HasValue && _totalX.HasValue;
        }


        /// <summary>
        /// Midpoint rule that starts with 50 parts and doubles them each pass. It stops when the
        /// relative change from the previous pass drops below 1e-5, or after the 11th pass (51200
        /// parts). The first pass compares against 0, so it never stops there unless it is the
        /// limit.
        /// </summary>
        private double CalculateIntegral(double startValue, double endValue, Func<double, double> func)
        {
            const int canvasPartCount = 50;
            var partsCount = canvasPartCount;
            double iniResult = 0;
            int stepNumber = 0;
            while (true)
            {
                var stepResult = 0.0;
                var width = (endValue - startValue) / partsCount;
                for (int i = 0; i < partsCount; ++i)
                {
                    // Midpoint of the i-th subinterval.
                    var start = startValue + width * 0.5 + i * width;
                    stepResult += width * func(start);
                }

                stepNumber++;
                if (Math.Abs(stepResult - iniResult) / stepResult < 1e-05)
                    return stepResult;
                if (stepNumber > 10)
                    return stepResult;
                iniResult = stepResult;
                partsCount *= 2;
            }
        }
    }
}
