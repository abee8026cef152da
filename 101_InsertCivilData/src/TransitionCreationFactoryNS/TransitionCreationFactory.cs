/*
 * Static entry points for building transition curves. Each call resolves ISpiralManager from the
 * IoC container, forwards its arguments unchanged, and returns the manager's
 * TransitionCreationResult, keeping no state between calls. Alignment transitions go to GetFillet
 * together with TransitionCreationOptions, while vertical symmetric and asymmetric parabolas go to
 * the manager's own parabola methods.
 */
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.Entities.SpiralManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.TransitionCreationFactoryNS
{
    public static class TransitionCreationFactory
    {
        /// <summary>
        /// Tells CreateVerticalSymmetricParabola how to read its single value argument: as a length
        /// or as a K value.
        /// </summary>
        public enum SymmetricParabolaParam
        {
            Length,
            KValue
        }

        public static TransitionCreationResult CreateAlignmentTransitionCurves(JSONLine lineIn,
            JSONLine lineOut,
            TransitionCreationOptions options)
        {
         
            // The manager is resolved on every call instead of being kept, so whatever the
            // container currently supplies is used.
            ISpiralManager spiralManager = IoCContainer.ResolveMain<ISpiralManager>();
            
            return spiralManager.GetFillet(lineIn,
                lineOut,
                options);
        }

        public static TransitionCreationResult CreateVerticalSymmetricParabola(JSONLine lineIn,
            JSONLine lineOut,
            SymmetricParabolaParam param,
            double value)
        {
            return IoCContainer.ResolveMain<ISpiralManager>()
                .CreateSymmetricParabola(lineIn,
                    lineOut,
                    param,
                    value);
        }

        /// <summary>
        /// The asymmetric form takes separate in and out lengths instead of a single value.
        /// </summary>
        public static TransitionCreationResult CreateVerticalAsymmetricParabola(JSONLine lineIn, JSONLine lineOut,
            double inLength, double outLength)
        {
            return IoCContainer.ResolveMain<ISpiralManager>()
                .CreateAsymmetricParabola(lineIn, lineOut, inLength, outLength);
        }
    }
}
