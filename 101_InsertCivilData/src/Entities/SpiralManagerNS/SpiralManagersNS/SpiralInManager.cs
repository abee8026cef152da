/*
 * Builds a single entry spiral that turns from one line straight into the direction of the other,
 * with no arc, by searching for the radius that makes it fit. In the transformed frame the exit
 * line's angle to X is the target. FindSpiralForAngle scans radii through
 * FindSpiralForAngleInDiaposon, narrowing the range each time the spiral's end tangent angle
 * crosses the target, until a spiral ends within tolerance. The found spiral is shifted along X
 * onto the exit line and returned through the inverse transform. The chosen radius stays in
 * Radius, where SpiralOutManager reads it.
 */
using Autodesk.Revit.DB;
using ShapeByTopography.Entitites.CurveIntersectorNS; // the civil tool's CurveIntersector is 124's (the same IntersectEnv)
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.TransitionCreationFactoryNS;
using System;
using System.Linq;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.TransitionCreationFactoryNS;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralManagersNS
{
    internal class SpiralInManager : BaseSpiralManager, ITransitionManager
    {
        public SpiralInManager()
        {
        }
        /// <summary>
        /// Set as soon as the radius search succeeds, even if a later check then makes the result
        /// invalid; left untouched when the search fails.
        /// </summary>
        public double? Radius { get; private set; }

        public TransitionCreationResult GetFillet(JSONLine lineIn, JSONLine lineOut, TransitionCreationOptions options)
        {
            var (planeInLine, planeOutLine1) = RebaseLines(lineIn.GetCurve() as Line, lineOut.GetCurve() as Line);

            if (planeInLine == null || planeOutLine1 == null)
                return TransitionCreationResult.CreateInvalid(RevitAlignmentCreator.MultiLanguageServices.Res.Str.r_000000);

            var trans = CreateTransform(planeInLine, planeOutLine1);

            var line1 = planeInLine.CreateTransformed(trans) as Line;
            var line2 = planeOutLine1.CreateTransformed(trans) as Line;


            var vector = line2.Direction;
            // AngleTo gives an unsigned angle from 0 to π, matched below against the spiral's end
            // tangent angle measured the same way.
            var angle = XYZ.BasisX.AngleTo(vector);

            var (spiralIn, radius) = FindSpiralForAngle(options.SpiralLengthIn, angle, options.SpiralType, line1, line2);

            if (spiralIn == null)
            {
                return TransitionCreationResult.CreateInvalid();
            }
            Radius = radius;

            // The spiral was built without regard to where the exit line lies, so it is shifted
            // along X until its end point sits on that line.
            var planeInNew = AdjustSpiral(spiralIn, line2);

            if (planeInNew == null)
            {
                return TransitionCreationResult.CreateInvalid();
            }

            if (planeInNew.GetEndPoint(0).X < 0)
            {
                return TransitionCreationResult.CreateInvalid(RevitAlignmentCreator.MultiLanguageServices.Res.Str.r_00009D);
            }

            var spiral = new SpiralCurve(planeInNew, options.SpiralType, null, radius, options.SpiralLengthIn);
            JSONCurve[] jsonCurves = [new JSONSpiral(spiral)];

            foreach (var jSONCurve in jsonCurves)
            {
                jSONCurve.SetTransform(trans.Inverse);
            }

            return new TransitionCreationResult(jsonCurves);
        }

        private (Curve spiralOut, double? radius) FindSpiralForAngle(double length, double angle, SpiralType spiralType, Line planeInLine, Line planeOutLine)
        {
            // The first pass scans radii 1 to 10000 in 1000 steps: the step is 9999 / 1000 =
            // 9.999, so radii 1, 10.999, ..., 9990.001 are tried and the end value itself is not.
            // Each bracket found shrinks the range to one step, so the next pass steps by about
            // 0.01, then 0.00001.
            var start = (double?)1;
            var end = (double?)10000;
            var steps = 1000;
            var iteration = 0;

            while (true)
            {
                iteration++;
                // Up to 19 scans run; the 20th iteration returns default without scanning.
                if (iteration == 20)
                    return default;

                var (spiralByAngle, parameter) = FindSpiralForAngleInDiaposon(length, angle, start, end, steps, spiralType, planeInLine, planeOutLine, out start, out end);

                if (spiralByAngle != null)
                {
                    return (spiralByAngle, parameter);
                }

                // Both bounds stay null when a scan neither hits the target nor brackets it, so
                // the search ends with no spiral.
                if (start == null || end == null)
                    break;

            }

            return default;
        }

        private (Curve newCurve, double? radius) FindSpiralForAngleInDiaposon(double length, double angle, double? start, double? end, int stepsCount, SpiralType spiralType, Line planeInLine, Line planeOutLine,
            out double? newStart, out double? newEnd)
        {
            double? prevRadius = null;
            double? prevAngle = null;
            newStart = null;
            newEnd = null;

            var parDim = end - start;
            var steps = (double)stepsCount;
            var step = parDim / steps;

            for (int i = 0; i < stepsCount; i++)
            {
                var parameter = start + i * step;

                var (spiral, center) = GetSpiral(planeInLine, planeOutLine, spiralType, length, parameter.Value);

                // A missing or invalid spiral breaks the chain, so a bracket only forms between
                // two consecutive usable radii.
                if (spiral == null)
                {
                    prevRadius = null;
                    prevAngle = null;
                    continue;
                }

                if (!IsValidCurve(spiral))
                {
                    prevRadius = null;
                    prevAngle = null;
                    continue;
                }
                var curveVector = spiral.ComputeDerivatives(spiral.GetEndParameter(1), false);
                // The first derivative at the spiral's end is its end tangent; its unsigned angle
                // to X is compared with the target.
                var currentAngle = curveVector.BasisX.Normalize().AngleTo(XYZ.BasisX);

                var tolerance = 1e-5;

                if (Math.Abs(currentAngle - angle) < tolerance)
                {
                    return (spiral, parameter);
                }

                // The target was crossed between the previous and current radius: that pair is
                // returned as the narrower range for the next pass instead of a curve.
                if (IsBetween(prevAngle, currentAngle, angle))
                {
                    newStart = prevRadius;
                    newEnd = parameter;
                    return default;
                }

                prevRadius = parameter;
                prevAngle = currentAngle;
            }

            return default;
        }

        private bool IsBetween(double? prevValue, double currentAngle, double angle)
        {
            if (prevValue == null)
                return false;

            var angle1 = prevValue.Value;


            // Strict comparisons in either order, so rising and falling angles both bracket; a
            // target exactly equal to an end value does not, and relies on the tolerance check
            // instead.
            if (angle > angle1 && angle < currentAngle)
                return true;

            if (angle < angle1 && angle > currentAngle)
                return true;

            return false;
        }



        private Curve AdjustSpiral(Curve spiralIn, Line planeOutLine)
        {
            var sp2 = spiralIn.GetEndPoint(1);
            // A horizontal unbound line through the spiral end keeps the correction purely along
            // X; no intersection gives null.
            var intersections = global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(Line.CreateUnbound(sp2, XYZ.BasisX), planeOutLine);

            var intersection = intersections.FirstOrDefault();

            if (intersection is null)
                return default;

            var trans = Transform.CreateTranslation(
                intersection - sp2);


            return spiralIn.CreateTransformed(trans);
        }
    }
}
