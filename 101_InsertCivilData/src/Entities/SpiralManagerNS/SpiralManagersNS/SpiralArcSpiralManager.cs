/*
 * Builds a spiral, arc and spiral transition between two lines. In the transformed frame it asks
 * the base class for an entry spiral from line1 toward line2, and for an exit spiral computed the
 * same way on the two lines reversed and swapped. AlignSpiralArcSpiral moves the exit spiral so
 * both share one arc center, then shifts everything along X until the exit spiral starts on the
 * exit line. The arc is made between the spirals' inner ends, the exit spiral is reversed to run
 * from the arc to the line, and every piece goes back through the inverse transform.
 */
using Autodesk.Revit.DB;
using ShapeByTopography.Entitites.CurveIntersectorNS; // the civil tool's CurveIntersector is 124's (the same IntersectEnv)
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.TransitionCreationFactoryNS;
using System.Linq;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.TransitionCreationFactoryNS;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralManagersNS
{
    internal class SpiralArcSpiralManager : BaseSpiralManager, ITransitionManager
    {
        public SpiralArcSpiralManager()
        {


        }

        public TransitionCreationResult GetFillet(JSONLine lineIn, JSONLine lineOut, TransitionCreationOptions options)
        {
            var (planeInLine, planeOutLine) = RebaseLines(lineIn.GetCurve() as Line, lineOut.GetCurve() as Line);
            Curve spiralOut;

            if (planeInLine == null || planeOutLine == null)
                return TransitionCreationResult.CreateInvalid(RevitAlignmentCreator.MultiLanguageServices.Res.Str.r_000000);

            var trans = CreateTransform(planeInLine, planeOutLine);

            var line1 = planeInLine.CreateTransformed(trans) as Line;
            var line2 = planeOutLine.CreateTransformed(trans) as Line;

            (Curve spiralIn, var spiralCenter) = GetSpiral(line1, line2, options.SpiralType, options.SpiralLengthIn, options.Radius);
            (var curve, var spiralCenter2) = GetSpiral(line2.CreateReversed() as Line, line1.CreateReversed() as Line, options.SpiralType, options.SpiralLengthOut, options.Radius);

            // The out message carries the reason when alignment fails and is passed straight into
            // the invalid result.
            var result = AlignSpiralArcSpiral(spiralIn, curve, line1, line2, spiralCenter, spiralCenter2, out string mes);
            if (result.planeIn == null)
            {
                return TransitionCreationResult.CreateInvalid(mes);
            }

            if (result.planeIn.GetEndPoint(0).X < 0)
            {
                return TransitionCreationResult.CreateInvalid(RevitAlignmentCreator.MultiLanguageServices.Res.Str.r_00009D);
            }

            spiralOut = result.spiralOut;

            // Uses the center moved by the same translation as the spirals, so the arc fits
            // between their inner ends.
            var arc = CreateArc(result.planeIn, spiralOut, result.arcCenter, options.Radius);

            var spiralIn1 = new SpiralCurve(result.planeIn, options.SpiralType, null, options.Radius, options.SpiralLengthIn);
            // Reversed so it runs from the arc to the exit line; unlike the entry spiral, the
            // radius goes in the argument before the null.
            var spiralOut1 = new SpiralCurve(spiralOut.CreateReversed(), options.SpiralType, options.Radius, null, options.SpiralLengthOut);
            var circle = new JSONCircle(arc);

            JSONCurve[] jsonCurves = [new JSONSpiral(spiralIn1), circle, new JSONSpiral(spiralOut1) ];

            foreach (var jSONCurve in jsonCurves)
            {
                jSONCurve.SetTransform(trans.Inverse);
            }

            return new TransitionCreationResult(jsonCurves);
        }

        private (Curve planeIn, Curve spiralOut, XYZ arcCenter) AlignSpiralArcSpiral(Curve inSpiral, Curve outSpiral, Line planeInLine, Line planeOutLine, XYZ inCenter, XYZ outCenter, out string messsage)
        {
            messsage = string.Empty;
            // Moving the exit spiral by the difference of the centers makes both spirals curve
            // around one common arc center.
            var translation = Transform.CreateTranslation(
                inCenter - outCenter);
            var outSpiralNew = outSpiral.CreateTransformed(translation);

            // When the exit spiral's arc-side end comes before the entry spiral's arc-side end
            // along X, the case is rejected with a message.
            if (outSpiralNew.GetEndPoint(1).X < inSpiral.GetEndPoint(1).X)
            {
                messsage = RevitAlignmentCreator.MultiLanguageServices.Res.Str.r_0000B6;
                return default;
            }

            // The exit spiral's line-side end must lie on the exit line, so it is slid along a
            // horizontal line until it meets it.
            var intersections = global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(Line.CreateUnbound(outSpiralNew.GetEndPoint(0), XYZ.BasisX), planeOutLine);

            var intersection = intersections.FirstOrDefault();

            if (intersection is null)
            {
                messsage = RevitAlignmentCreator.MultiLanguageServices.Res.Str.r_0000B9;
                return default;
            }

            translation = Transform.CreateTranslation(
                intersection - outSpiralNew.GetEndPoint(0));

            // The same shift is applied to both spirals and to the shared center, keeping them
            // mutually aligned.
            return (inSpiral.CreateTransformed(translation), outSpiralNew.CreateTransformed(translation), translation.OfPoint(inCenter));
        }
    }
}
