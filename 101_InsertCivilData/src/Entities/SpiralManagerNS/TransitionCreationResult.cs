/*
 * Carries the outcome of a transition build: success with the built curves, or failure with a
 * message and an empty curve list. Failures come only from the CreateInvalid factories, whose
 * parameterless form uses a fixed generic message.
 */
using System.Collections.Generic;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;

namespace InsertCivilData.Entities.SpiralManagerNS
{
    public class TransitionCreationResult
    {
        public TransitionCreationResult(IList<JSONCurve> curves)
        {
            IsSucceeded = true;
            Curves = curves;
        }

        private TransitionCreationResult(string errorMessage)
        {
            IsSucceeded = false;
            ErrorMessage = errorMessage;
        }

        public IList<JSONCurve> Curves { get; } = new List<JSONCurve>();
        public bool IsSucceeded { get; }
        /// <summary>
        /// Stays empty on success.
        /// </summary>
        public string ErrorMessage { get; } = string.Empty;

        internal static TransitionCreationResult CreateInvalid(string errorMessage)
        {
            return new TransitionCreationResult(errorMessage);
        }

        internal static TransitionCreationResult CreateInvalid()
        {
            return new TransitionCreationResult("неопределённая ошибка");
        }
    }
}
