/*
 * Builds a single exit spiral by solving the mirrored problem. The lines are swapped, the options
 * reversed, and SpiralInManager finds a spiral from the exit line toward the entry line. That
 * spiral is reversed and rebuilt with the solved radius in the first radius slot and the exit
 * length.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.TransitionCreationFactoryNS;
using System.Collections.Generic;
using System.Linq;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralManagersNS
{
    internal class SpiralOutManager : BaseSpiralManager, ITransitionManager
    {
        public SpiralOutManager()
        {
        }

        public TransitionCreationResult GetFillet(JSONLine lineIn, JSONLine lineOut, TransitionCreationOptions options)
        {
            JSONLine _lineIn = new JSONLine(lineIn.GetCurve() as Line);
            JSONLine _lineOut = new JSONLine(lineOut.GetCurve() as Line);
            TransitionCreationOptions _options = options.CreateReversed();

            SpiralInManager spiralmanager = new SpiralInManager();

            TransitionCreationResult transitionResult = spiralmanager.GetFillet(_lineOut, _lineIn, _options);

            // A failed inner result, with its message, is passed straight back.
            if (!transitionResult.IsSucceeded)
                return transitionResult;

            Curve spiralOut = transitionResult.Curves.OfType<JSONSpiral>().FirstOrDefault().GetCurve().CreateReversed();

            JSONCurve jsonSpiral = new JSONSpiral(new SpiralCurve(spiralOut, options.SpiralType, spiralmanager.Radius, null, options.SpiralLengthOut));

            return new TransitionCreationResult(new List<JSONCurve> { jsonSpiral });
        }
    }
}
