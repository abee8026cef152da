/*
 * Builds a transition between two alignment lines from two spirals that meet at a shared radius.
 * GetFillet moves the lines into a working frame, searches for the radius at which both spirals
 * end with the same tangent direction, and shifts the pair so the out spiral starts on the out
 * line. It returns them as JSON spirals that carry the inverse transform. The radius search
 * samples a range and narrows it wherever the tangent mismatch changes sign.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ShapeByTopography.Entitites.CurveIntersectorNS; // the civil tool's CurveIntersector is 124's (the same IntersectEnv)
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.TransitionCreationFactoryNS;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralManagersNS
{
    internal class SpiralSpiralManager : BaseSpiralManager, ITransitionManager
    {
        public SpiralSpiralManager()
        {
        }

        public TransitionCreationResult GetFillet(JSONLine lineIn, JSONLine lineOut, TransitionCreationOptions options)
        {
            var (flatLineIn, flatLineOut) = RebaseLines(lineIn.GetCurve() as Line, lineOut.GetCurve() as Line);

            // A null from RebaseLines for either line ends the call with an invalid result
            // carrying its own message.
            if (flatLineIn == null || flatLineOut == null)
                return TransitionCreationResult.CreateInvalid("ошибка переноса линий в плоскость");

            // All search geometry lives in this frame, and the inverse of this same transform is
            // attached to the output curves at the end.
            var transform = CreateTransform(flatLineIn, flatLineOut);
            var tFlatLineIn = flatLineIn.CreateTransformed(transform) as Line;
            var tFlatLineOut = flatLineOut.CreateTransformed(transform) as Line;

            var (spiralIn, spiralOut, radius) =
                FindCommonRadiusForSpirals(tFlatLineIn, tFlatLineOut, options);

            if (spiralIn == null || spiralOut == null)
                return TransitionCreationResult.CreateInvalid();

            (spiralIn, spiralOut) = AlignSpiralSpiral(spiralIn, spiralOut, tFlatLineOut);

            // AlignSpiralSpiral returns both curves null together, so checking one of them is
            // enough.
            if (spiralIn == null)
                return TransitionCreationResult.CreateInvalid();

            if (spiralIn.GetEndPoint(0).X < 0)
                return TransitionCreationResult.CreateInvalid("Переход залез за ось");

            var jsonSpiralIn = new JSONSpiral(new SpiralCurve(spiralIn, options.SpiralType, null, radius, options.SpiralLengthIn));

            // The out spiral is reversed so it runs from the joint to the out line. It takes the
            // common radius as its first radius argument, where the in spiral takes it as its
            // second.
            var jsonSpiralOut = new JSONSpiral(
                new SpiralCurve(spiralOut.CreateReversed(), options.SpiralType, radius, null, options.SpiralLengthOut));

            var jsonCurves = new List<JSONCurve> {jsonSpiralIn, jsonSpiralOut};

            foreach (var jsonCurve in jsonCurves)
                jsonCurve.SetTransform(transform.Inverse);

            return new TransitionCreationResult(jsonCurves);
        }

        /// <summary>
        /// Runs at most 19 scans, the first over radii 1 to 10000; the 20th pass returns nulls
        /// without scanning. Each scan of 1000 samples either finds a match or hands back a
        /// one-step range to rescan, so the step shrinks: 9.999, then about 0.01, then about
        /// 0.00001.
        /// </summary>
        private (Curve SpiralIn, Curve SpiralOut, double? Radius) FindCommonRadiusForSpirals(Line planeInLine, Line planeOutLine, TransitionCreationOptions options)
        {
            const int totalStepsCount = 1000;
            int stepsCount = 0;
            double? start = 1;
            double? end = 10000;
            do
            {
                stepsCount++;
                if (stepsCount == 20)
                    return (null, null, null);

                var (spiralIn, spiralOut, radius) = FindCommonRadiusForSpiralsInDiaposon(options.SpiralLengthIn, options.SpiralLengthOut,
                    start, end, totalStepsCount, options.SpiralType, planeInLine, planeOutLine, out start, out end);
                if (spiralIn != null)
                    return (spiralIn, spiralOut, radius);

            } while (start.HasValue && end.HasValue);

            return (null, null, null);
        }

        /// <summary>
        /// Samples radii from start in equal steps, stopping one step short of end, and builds both
        /// spirals for each. It compares the angles their end tangents make with the X axis, with
        /// the out tangent reversed; angles under 1e-5 radians apart count as a match.
        /// </summary>
        private (Curve SpiralIn, Curve SpiralOut, double? CommonRadius) FindCommonRadiusForSpiralsInDiaposon(double lengthIn, double lengthOut, double? start, double? end, 
            int stepsCount, SpiralType spiralType, Line planeInLine, Line planeOutLine,out double? newStart, out double? newEnd)
        {
            newStart = null;
            newEnd = null;

            double? deltaStep = (end - start) / stepsCount;
            double? prevInRadiusAngle = null;
            double? prevOutRadiusAngle = null;
            for (int stepNum = 0; stepNum < stepsCount; stepNum++)
            {
                double? commonRadius = start + (stepNum * deltaStep);

                var rawSpiralIn = GetSpiral(planeInLine, planeOutLine, spiralType, lengthIn, commonRadius.Value, check: true);

                var spiralIn = rawSpiralIn.Item1;

                // A failed spiral clears its previous angle, so no sign change is reported across
                // the gap.
                if (spiralIn == null)
                    prevInRadiusAngle = null;

                var rawSpiralOut = GetSpiral(planeOutLine.CreateReversed() as Line,
                    planeInLine.CreateReversed() as Line, spiralType, lengthOut, commonRadius.Value, check: true);

                var spiralOut = rawSpiralOut.Item1;

                if (spiralOut == null)
                    prevOutRadiusAngle = null;

                if (spiralIn == null || spiralOut == null)
                    continue;

                double currentInAngle = spiralIn.ComputeDerivatives(spiralIn.GetEndParameter(1), false).BasisX
                    .Normalize().AngleTo(XYZ.BasisX);
                double currentOutAngle = spiralOut.ComputeDerivatives(spiralOut.GetEndParameter(1), false).BasisX
                    .Normalize().Negate().AngleTo(XYZ.BasisX);

                if (Math.Abs(currentInAngle - currentOutAngle) < 1e-5)
                    return (spiralIn, spiralOut, commonRadius);

                // A sign flip in the mismatch means the match lies between this radius and the
                // previous one, so that single step becomes the caller's next range.
                if (IsChanged(prevInRadiusAngle, prevOutRadiusAngle, currentInAngle, currentOutAngle))
                {
                    newStart = commonRadius - deltaStep;
                    newEnd = commonRadius;
                    return (null, null, null);
                }

                prevInRadiusAngle = currentInAngle;
                prevOutRadiusAngle = currentOutAngle;
            }

            return (null, null, null);
        }


        /// <summary>
        /// True when outAngle − inAngle changes sign between consecutive samples; a missing
        /// previous value or a product of exactly zero gives false. Example: differences of +0.02
        /// then −0.02 give a product of −0.0004, so the result is true.
        /// </summary>
        private bool IsChanged(double? prevInValue, double? prevOutValue, double currentInAngle, double currentOutAngle)
        {
            if (prevInValue == null)
                return false;
            if (prevOutValue == null)
                return false;

            return (((prevOutValue.Value - prevInValue.Value) * (currentOutAngle - currentInAngle)) < 0);
        }



        /// <summary>
        /// Translates the out spiral so its end meets the in spiral's end. Then an unbound line
        /// along X is drawn through the out spiral's start, and both spirals move by the vector to
        /// the first point where that line meets the out line, which keeps the joint; two nulls
        /// come back if the line misses.
        /// </summary>
        private (Curve SpiralIn, Curve SpiralOut)
            AlignSpiralSpiral(Curve spiralIn, Curve spiralOut, Line planeOutLine)
        {
            var moveToStartVector = spiralIn.GetEndPoint(1) - spiralOut.GetEndPoint(1);
            var adjustedSpiralOut = spiralOut.CreateTransformed(Transform.CreateTranslation(moveToStartVector));

            var evaluatingPoint = adjustedSpiralOut.GetEndPoint(0);

            var outLine = Line.CreateUnbound(evaluatingPoint, XYZ.BasisX);
            var intersectedPoint = global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(outLine, planeOutLine).FirstOrDefault();

            if (intersectedPoint == null)
                return (null, null);

            var movingVectorForOutCurve = intersectedPoint - evaluatingPoint;
            var movingTransformForOutCurve = Transform.CreateTranslation(movingVectorForOutCurve);
            var movedInSpiral = spiralIn.CreateTransformed(movingTransformForOutCurve);
            var movedOutSpiral = adjustedSpiralOut.CreateTransformed(movingTransformForOutCurve);

            return (movedInSpiral, movedOutSpiral);
        }
    }
}
