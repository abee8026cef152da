/*
 * Builds an exit spiral by mirroring the entry case: the two lines are swapped, the options
 * reversed, and SpiralInManager solves a spiral as if leaving lineOut toward lineIn. That spiral
 * is then reversed to run toward lineOut and rewrapped with the exit length and the radius the
 * inner manager found.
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
    internal class SpiralOutManager : BaseSpiralManager, ITransitionManager
    {
        public SpiralOutManager()
        {
        }

        public TransitionCreationResult GetFillet(JSONLine lineIn, JSONLine lineOut, TransitionCreationOptions options)
        {
            var line1 = new JSONLine(lineIn.GetCurve() as Line);
            var line2 = new JSONLine(lineOut.GetCurve() as Line);

            var optionsReversred = options.CreateReversed();

            var spiralInManager = new SpiralInManager();
            var result = spiralInManager.GetFillet(line2, line1, optionsReversred);

            // A failed inner result is returned unchanged, with its message.
            if(!result.IsSucceeded)
                return result;

            var spiralIn = result.Curves.OfType<JSONSpiral>().FirstOrDefault().GetCurve().CreateReversed();
            // The radius comes from the inner manager's state, which its GetFillet set during the
            // radius search just above.
            var spiral = new SpiralCurve(spiralIn, options.SpiralType, spiralInManager.Radius, null, options.SpiralLengthOut);
            JSONCurve[] jsonCurves = [new JSONSpiral(spiral)];

            return new TransitionCreationResult(jsonCurves);
        }
    }
}
