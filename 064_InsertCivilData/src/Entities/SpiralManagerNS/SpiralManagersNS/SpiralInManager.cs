/*
 * Builds a single entry spiral whose end tangent matches the exit direction, with the radius found
 * by search. In the frame from CreateTransform, FindSpiralForAngle scans radii through
 * FindSpiralForAngleInDiaposon and narrows the range each time two neighbouring radii bracket the
 * target angle. AdjustSpiral then slides the found spiral along X so its end lies on the exit
 * line. The radius found is kept in Radius, which SpiralOutManager reads.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.TransitionCreationFactoryNS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralManagersNS
{
    internal class SpiralInManager : BaseSpiralManager, ITransitionManager
    {
        /// <summary>
        /// This is set as soon as a spiral is found, before the later checks, so it can hold a
        /// value even when GetFillet ends invalid. It is never reset between calls.
        /// </summary>
        public double? Radius { get; private set; }

        public SpiralInManager()
        {
        }

        public TransitionCreationResult GetFillet(JSONLine lineIn, JSONLine lineOut, TransitionCreationOptions options)
        {
            (Line planeInLine, Line planeOutLine) = RebaseLines(lineIn.GetCurve() as Line, lineOut.GetCurve() as Line);

            if (planeInLine == null || planeOutLine == null)
                return TransitionCreationResult.CreateInvalid("localizeME Строки выезразные капут");

            Transform transform = CreateTransform(planeInLine, planeOutLine);
            Line _planeInLine = planeInLine.CreateTransformed(transform) as Line;
            Line _planeOutLine = planeOutLine.CreateTransformed(transform) as Line;

            XYZ direction = _planeOutLine.Direction;
            // AngleTo gives an unsigned angle from 0 to π, so only the size of the turn is
            // matched.
            double angle = XYZ.BasisX.AngleTo(direction);

            (Curve inSpiral, double? radius) = FindSpiralForAngle(options.SpiralLengthIn, angle, options.SpiralType, _planeInLine, _planeOutLine);

            if (inSpiral == null)
                return TransitionCreationResult.CreateInvalid();

            Radius = radius;

            Curve correctedInSpiral = AdjustSpiral(inSpiral, _planeOutLine);

            if (correctedInSpiral == null)
                return TransitionCreationResult.CreateInvalid();

            if (correctedInSpiral.GetEndPoint(0).X < 0)
                return TransitionCreationResult.CreateInvalid("localizeME угловая точка меньше нуля капец");

            JSONCurve jsonSpiral = new JSONSpiral(new SpiralCurve(correctedInSpiral, options.SpiralType, null, radius, options.SpiralLengthIn));

            List<JSONCurve> list = new List<JSONCurve> { jsonSpiral };

            foreach (JSONCurve curve in list)
                curve.SetTransform(transform.Inverse);

            return new TransitionCreationResult(list);
        }

        private (Curve spiralIn, double? radius) FindSpiralForAngle(double length, double angle, SpiralType spiralType, Line planeInLine, Line planeOutLine)
        {
            // The first pass scans radii 1 to 10000 in 1000 steps of about 10. Each bracket found
            // becomes the next range, so the step shrinks a thousandfold per pass: about 0.01,
            // then 0.00001. At most 19 passes run before step reaches 20.
            int step = 0;
            double? startParameter = 1;
            double? endParameter = 10000;
            int stepsCount = 1000;

            do
            {
                step++;

                if (step == 20)
                    return default;

                (Curve spiralInit, double? radiusInit) = FindSpiralForAngleInDiaposon(length, angle, startParameter, endParameter, stepsCount, spiralType, planeInLine, planeOutLine, out startParameter, out endParameter);

                if (spiralInit != null)
                    return (spiralInit, radiusInit);
            }
            while (startParameter != null && endParameter != null);

            // This is reached when a pass finds neither a match nor a bracket, which leaves both
            // out values null.
            return default;
        }

        private (Curve spiral, double? currentParameter) FindSpiralForAngleInDiaposon(double length, double angle, double? start, double? end, int stepsCount, SpiralType spiralType, Line planeInLine, Line planeOutLine, out double? newStart, out double? newEnd)
        {
            double? prevValue = null;
            double? prevAngle = null;
            newStart = null;
            newEnd = null;

            // The scan covers start up to end minus one step, so end itself is never evaluated.
            double? step = (end - start) / stepsCount;

            for (int stepCount = 0; stepCount < stepsCount; stepCount++)
            {
                double? currentParameter = start + stepCount * step;

                Curve spiralIn = GetSpiral(planeInLine, planeOutLine, spiralType, length, currentParameter.Value).SpiralCurve;

                // A missing or invalid spiral clears prevValue, so no bracket can span a gap of
                // unusable radii.
                if (spiralIn == null)
                {
                    prevValue = null;
                    continue;
                }

                if (!IsValidCurve(spiralIn))
                {
                    prevValue = null;
                    continue;
                }

                // The end tangent is the first derivative at the end parameter. Its angle to X
                // must match the exit angle within 1e-05 radians.
                double spiralInEndAngle = spiralIn.ComputeDerivatives(spiralIn.GetEndParameter(1), false).BasisX.Normalize().AngleTo(XYZ.BasisX);

                if (Math.Abs(spiralInEndAngle - angle) < 1e-05)
                    return (spiralIn, currentParameter);

                // prevValue holds the previous radius and prevAngle the end angle it produced;
                // the angles are compared here.
                if (IsBetween(prevValue == null ? null : prevAngle, spiralInEndAngle, angle))
                {
                    // The previous and current radius become the range that FindSpiralForAngle
                    // rescans.
                    newStart = prevValue;
                    newEnd = currentParameter;
                    return default;
                }
                else
                {
                    prevValue = currentParameter;
                    prevAngle = spiralInEndAngle;
                }
            }

            return default;
        }

        private bool IsBetween(double? prevValue, double currentAngle, double angle)
        {
            if (prevValue == null)
                return false;

            double _prevValue = prevValue.Value;

            // The comparisons are strict, so an angle equal to either bound is not a bracket; the
            // exact case is left to the tolerance check.
            return (angle > _prevValue && angle < currentAngle) || (angle < _prevValue && angle > currentAngle);
        }

        private Curve AdjustSpiral(Curve spiralIn, Line planeOutLine)
        {
            XYZ endPoint = spiralIn.GetEndPoint(1);

            // The intersection lies on a horizontal line through the spiral end, so the shift is
            // along X only and keeps the end tangent. A miss returns null.
            SetComparisonResult result = Line.CreateUnbound(endPoint, XYZ.BasisX).Intersect(planeOutLine, out IntersectionResultArray resultArray);

            if (!result.Equals(SetComparisonResult.Overlap))
                return null;

            Transform transform = Transform.CreateTranslation(resultArray[0].XYZPoint - endPoint);

            return spiralIn.CreateTransformed(transform);
        }
    }
}
