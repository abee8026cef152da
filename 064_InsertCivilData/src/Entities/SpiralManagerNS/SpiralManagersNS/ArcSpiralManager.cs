/*
 * Builds an arc followed by a spiral by running SpiralArcManager on the swapped lines with options
 * from CreateReversed, then reversing each returned curve. A failed result is passed back as is.
 * Otherwise, the result lists the reversed circle first and then the reversed spiral.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.TransitionCreationFactoryNS;
using System.Collections.Generic;
using System.Linq;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralManagersNS;

internal class ArcSpiralManager : BaseSpiralManager, ITransitionManager
{
    public ArcSpiralManager()
        : base()
    {
    }

    public TransitionCreationResult GetFillet(JSONLine lineIn, JSONLine lineOut, TransitionCreationOptions options)
    {
        var reversedLineIn = new JSONLine(lineOut.GetCurve() as Line);
        var reversedLineOut = new JSONLine(lineIn.GetCurve() as Line);
        var reversedOptions = options.CreateReversed();
        var result = new SpiralArcManager().GetFillet(reversedLineIn, reversedLineOut, reversedOptions);
        if (!result.IsSucceeded)
        {
            return result;
        }

        var reversedCurves = result.Curves;
        var tmpCircle = reversedCurves.OfType<JSONCircle>().FirstOrDefault();
        JSONCircle circle = new((tmpCircle.GetCurve().CreateReversed() as Arc)!);
        var tmpSpiral = reversedCurves.OfType<JSONSpiral>().FirstOrDefault();
        // The reversed spiral is rewrapped with the original options' spiral type, radius and
        // SpiralLengthOut.
        JSONSpiral spiral = new(
            new SpiralCurve(
                curveIn: tmpSpiral.GetCurve().CreateReversed(),
                spiralType: options.SpiralType,
                radius: options.Radius, 
                length: options.SpiralLengthOut)
        );

        return new(
            new List<JSONCurve> { circle, spiral }
            );
    }
}
