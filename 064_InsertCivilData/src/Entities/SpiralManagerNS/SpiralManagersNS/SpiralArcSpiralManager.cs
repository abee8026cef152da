/*
 * Builds a spiral, arc, spiral transition between two lines in the local frame from
 * CreateTransform. The exit spiral is built by GetSpiral on the reversed lines, as if entering
 * from the exit side. AlignSpiralArcSpiral shifts it so both spirals share one circle center, then
 * slides everything along X onto the exit line. CreateArc joins the two spiral ends, and all three
 * curves get the inverse transform.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.TransitionCreationFactoryNS;
using System;
using System.Collections.Generic;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralManagersNS
{
    internal class SpiralArcSpiralManager : BaseSpiralManager, ITransitionManager
    {
        public SpiralArcSpiralManager()
        {
        }

        public TransitionCreationResult GetFillet(JSONLine lineIn, JSONLine lineOut, TransitionCreationOptions options)
        {
            (Line planeInLine, Line planeOutLine) = RebaseLines(lineIn.GetCurve() as Line, lineOut.GetCurve() as Line);

            if (planeInLine == null || planeOutLine == null)
                return TransitionCreationResult.CreateInvalid("localizeME Строки выезразные капут");

            Transform transform = CreateTransform(planeInLine, planeOutLine);
            Line normalPlaneInLine = planeInLine.CreateTransformed(transform) as Line;
            Line normalPlaneOutLine = planeOutLine.CreateTransformed(transform) as Line;

            (Curve inSpiral, XYZ inCenter) = GetSpiral(normalPlaneInLine, normalPlaneOutLine, options.SpiralType, options.SpiralLengthIn, options.Radius);
            (Curve outSpiral, XYZ outCenter) = GetSpiral(normalPlaneOutLine.CreateReversed() as Line, normalPlaneInLine.CreateReversed() as Line, options.SpiralType, options.SpiralLengthOut, options.Radius);
            (Curve inlineIn, Curve inlineOut, XYZ outCircleCenter) = AlignSpiralArcSpiral(inSpiral, outSpiral, normalPlaneInLine, normalPlaneOutLine, inCenter, outCenter, out string messsage);

            // A null entry spiral means alignment failed, and the message set by
            // AlignSpiralArcSpiral says which check stopped it.
            if (inlineIn == null)
                return TransitionCreationResult.CreateInvalid(messsage);

            if (inlineIn.GetEndPoint(0).X < 0)
                return TransitionCreationResult.CreateInvalid("localizeME угловая точка меньше нуля капец");

            Arc arc = CreateArc(inlineIn, inlineOut, outCircleCenter, options.Radius);

            JSONCurve jsonSpiralIn = new JSONSpiral(new SpiralCurve(inlineIn, options.SpiralType, null, options.Radius, options.SpiralLengthIn));
            // The exit spiral is reversed so it runs from the arc toward the exit line. The radius
            // goes in the other radius slot from the one the entry spiral uses, so it sits on the
            // arc side.
            JSONCurve jsonSpiralOut = new JSONSpiral(new SpiralCurve(inlineOut.CreateReversed(), options.SpiralType, options.Radius, null, options.SpiralLengthOut));
            JSONCurve jsonArc = new JSONCircle(arc);

            // The list order follows the path: entry spiral, arc, exit spiral.
            List<JSONCurve> list = new List<JSONCurve> { jsonSpiralIn, jsonArc, jsonSpiralOut };

            foreach (JSONCurve curve in list)
                curve.SetTransform(transform.Inverse);

            return new TransitionCreationResult(list);
        }

        private (Curve inSpiralsNormal, Curve outSpiralsNormal, XYZ outCircleCenterNormal) AlignSpiralArcSpiral(Curve inSpiral, Curve outSpiral, Line planeInLine, Line planeOutLine, XYZ inCenter, XYZ outCenter, out string messsage)
        {
            messsage = string.Empty;

            // Translating by inCenter - outCenter puts both spirals on the same circle of the
            // given radius.
            Transform transform = Transform.CreateTranslation(inCenter - outCenter);

            Curve outSpiralTransformed = outSpiral.CreateTransformed(transform);

            // If the exit spiral's end lies left of the entry spiral's end in X, the spirals
            // overrun each other and no arc fits between them.
            if (outSpiralTransformed.GetEndPoint(1).X < inSpiral.GetEndPoint(1).X)
            {
                messsage = "localizeME на какой-то позиции спираль заходит за спираль";
                return default;
            }

            // The intersection lies on a horizontal line through the exit spiral's start, so the
            // shift is along X only. Both spirals and the center move together and keep their
            // shared circle.
            SetComparisonResult result = Line.CreateUnbound(outSpiralTransformed.GetEndPoint(0), XYZ.BasisX).Intersect(planeOutLine, out IntersectionResultArray resultArray);

            if (!result.Equals(SetComparisonResult.Overlap))
            {
                messsage = "localizeME линию исходящую из спирали в дугу нельзя найти";
                return default;
            }

            Transform alignTransform = Transform.CreateTranslation(resultArray[0].XYZPoint - outSpiralTransformed.GetEndPoint(0));

            // The center is moved with the same transform so CreateArc gets the center of the
            // shifted spirals.
            return (inSpiral.CreateTransformed(alignTransform), outSpiralTransformed.CreateTransformed(alignTransform), alignTransform.OfPoint(inCenter));
        }
    }
}
