/*
 * Builds an arc-then-spiral transition by running SpiralArcManager on the swapped lines with
 * reversed options. Each returned curve is then reversed and the two are reordered, so the arc
 * comes first. The spiral is rebuilt with the original options' type, radius and outgoing spiral
 * length, and a failed inner result is returned unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.TransitionCreationFactoryNS;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralManagersNS
{
    internal class ArcSpiralManager : BaseSpiralManager, ITransitionManager
    {
        public ArcSpiralManager() : base()
        {
        }


        public TransitionCreationResult GetFillet
            (JSONLine lineIn, JSONLine lineOut, TransitionCreationOptions options)
        {
            // Fresh JSONLine wrappers around the input curves are passed on, not the inputs
            // themselves.
            var a = new JSONLine(lineIn.GetCurve() as Line);
            var b = new JSONLine(lineOut.GetCurve() as Line);
            var o = options.CreateReversed();
            // Lines are swapped, so the inner spiral-then-arc result describes this transition
            // traversed backwards.
            var iniResult = new SpiralArcManager().GetFillet(b, a, o);
            if (!iniResult.IsSucceeded) return iniResult;
            var curves = iniResult.Curves;
            var arc = new JSONCircle(curves.OfType<JSONCircle>().FirstOrDefault().GetCurve().CreateReversed() as Arc);
            var spiral = new JSONSpiral(new SpiralCurve(
                curves.OfType<JSONSpiral>().FirstOrDefault().GetCurve().CreateReversed(),
                options.SpiralType, options.Radius, null, options.SpiralLengthOut));

            // The arc comes first and the spiral second, matching the reversed traversal.
            return new TransitionCreationResult(new List<JSONCurve> { arc, spiral });
        }
    }
}
