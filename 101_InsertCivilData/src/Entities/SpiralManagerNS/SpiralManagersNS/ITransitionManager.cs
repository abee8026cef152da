/*
 * Contract that builds a fillet between an incoming and an outgoing JSONLine under
 * TransitionCreationOptions and returns a TransitionCreationResult.
 */
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.TransitionCreationFactoryNS;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralManagersNS
{
    internal interface ITransitionManager
    {
        TransitionCreationResult GetFillet(JSONLine lineIn, JSONLine lineOut, TransitionCreationOptions options);
    }
}
