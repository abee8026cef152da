/*
 * Lets a Revit transaction silently clear topography "point not in surface" failures during commit
 * while recording where they occurred. Set attaches the instance as the transaction's failures
 * preprocessor and clears the posting flag, so it must run before the commit. Revit then calls
 * PreprocessFailures, which keeps only the matching messages, stores the coordinates of their
 * failing point elements and resolves them. After the commit, callers read IsMessagePostingNeeded
 * and FailingPoints.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.TopoFailurePrePocessorNS;

#pragma warning disable CS1591

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoFailurePrePocessorNS
{
    public class TopoFailurePreProccesors : ITopoFailurePreProccesors, IFailuresPreprocessor
    {
        private Document _document;
        private bool _isMessagePostingNeeded;
        private IList<XYZ> _failingPoints;

        /// <summary>
        /// Failure ids this preprocessor handles; any other failure is left for Revit's normal
        /// processing.
        /// </summary>
        private readonly IList<FailureDefinitionId> _failuresToDelete =
            new List<FailureDefinitionId> { BuiltInFailures.SiteFailures.PointNotInSurface };

        public TopoFailurePreProccesors()
        {
        }

        public bool IsMessagePostingNeeded => _isMessagePostingNeeded;

        private void SetFalseMessagePostingNeeded(bool isMessagePostingNeeded)
        {
            _isMessagePostingNeeded = isMessagePostingNeeded;
        }

        public IList<XYZ> FailingPoints => _failingPoints;

        private void SetFailingPoints(IList<XYZ> failingPoints)
        {
            _failingPoints = failingPoints;
        }

        /// <summary>
        /// Resets the flag to false so that a commit with no matching failures reports nothing.
        /// FailingPoints keeps its last list until another matching failure replaces it.
        /// </summary>
        public void Set(Transaction trans)
        {
            SetFalseMessagePostingNeeded(false);
            var failureHandlingOptions = trans.GetFailureHandlingOptions();
            failureHandlingOptions.SetFailuresPreprocessor(this);
            trans.SetFailureHandlingOptions(failureHandlingOptions);
        }

        /// <summary>
        /// Returns Continue when no message matches. Otherwise it records the points before calling
        /// ResolveFailures, because GetFailingPoint needs the failing element ids from the
        /// messages, and it asks Revit to proceed with the commit.
        /// </summary>
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            _document = failuresAccessor.GetDocument();
            var failureMessages = failuresAccessor.GetFailureMessages()
                .Where(IsTopoSolidMessage)
                .ToList();

            if (!failureMessages.Any()) return FailureProcessingResult.Continue;
            SetFalseMessagePostingNeeded(true);
            SetFailingPoints(GetFailingPoint(failureMessages));
            failuresAccessor.ResolveFailures(failureMessages);
            return FailureProcessingResult.ProceedWithCommit;
        }

        /// <summary>
        /// Each failing element's geometry (default Options) is flattened, and only Point objects
        /// are kept. For example, two messages whose elements each carry one point give two XYZ
        /// coordinates.
        /// </summary>
        private IList<XYZ> GetFailingPoint(List<FailureMessageAccessor> failureMessages)
        {
            return failureMessages
                .SelectMany(i => i.GetFailingElementIds())
                .Select(_document.GetElement)
                .Select(i => i.get_Geometry(new Options()))
                .SelectMany(i => i)
                .Where(i => i is Point)
                .Cast<Point>()
                .Select(i => i.Coord)
                .ToList();
        }

        private bool IsTopoSolidMessage(FailureMessageAccessor failureMessage)
        {
            return _failuresToDelete
                .Any(failureMessage.GetFailureDefinitionId().Equals);
        }
    }
}
