/*
 * Takes over two kinds of Revit failures during a transaction and turns them into a rollback with
 * collected data. Set attaches this object as the transaction's preprocessor and clears the
 * message flag, so it must be called before the transaction commits. When matching failures arise,
 * PreprocessFailures records whether any is the point-not-in-surface kind, gathers the coordinates
 * of failing point elements, resolves the failures and asks Revit to roll back. Afterwards,
 * callers read IsMessagePostingNeeded and FailingPoints to decide on a follow-up message.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.TopoFailurePrePocessorNS
{
    public class TopoFailurePreProccesors :
        FailureProcessorBase, TransactionSetter, IFailuresPreprocessor
    {
        private Document _doc;


        /// <summary>
        /// Failures this preprocessor handles; any other failure is left to Revit's normal
        /// handling.
        /// </summary>
        private IList<FailureDefinitionId> _failureDefinitionIds
            = new List<FailureDefinitionId>
            {
                BuiltInFailures.SiteFailures.PointNotInSurface,
                BuiltInFailures.SketchFailures.VarSketchInElementFailure
            };


        /// <summary>
        /// Of the two handled ids, only this one sets IsMessagePostingNeeded.
        /// </summary>
        private FailureDefinitionId _pointNotInSurfaceFailureDefinitionId
            = BuiltInFailures.SiteFailures.PointNotInSurface;


        public TopoFailurePreProccesors()
        {
        }


        public bool IsMessagePostingNeeded { get; private set; } = false;
        public IList<XYZ> FailingPoints { get; private set; }


        public void Set(Transaction trans)
        {
            // Reset here so the flag reflects only the transaction now being set up.
            IsMessagePostingNeeded = false;
            FailureHandlingOptions failOpt =
                trans.GetFailureHandlingOptions();
            failOpt.SetFailuresPreprocessor(this);
            trans.SetFailureHandlingOptions(failOpt);
        }


        public bool IsSlabShapeEditorFailed { get; } = false;


        public bool IsCuttingFailed { get; } = false;


        public FailureProcessingResult
            PreprocessFailures(
                FailuresAccessor failuresAccessor)
        {
            // Stored for GetFailingPoints, which looks up the failing element ids in this
            // document.
            _doc = failuresAccessor.GetDocument();
            List<FailureMessageAccessor> failures =
                failuresAccessor.GetFailureMessages()
                    .Where(IsPointNotOnSurfaceFailure)
                    .ToList();
            // No matching failures, so Revit goes on as usual and this preprocessor neither rolls
            // back nor updates FailingPoints.
            if (CollectionHelper.IsNullOrEmpty(failures))
            {
                return FailureProcessingResult.Continue;
            }

            IsMessagePostingNeeded = failures.Any(
                IsPointNotOnSurfaceFailureDefinition);
            FailingPoints = GetFailingPoints(failures);
            // The matched failures are resolved and then the whole transaction is rolled back,
            // leaving the caller with a rolled-back status and the recorded points.
            failuresAccessor.ResolveFailures(failures);
            return FailureProcessingResult.ProceedWithRollBack;
        }


        private IList<XYZ> GetFailingPoints(List<FailureMessageAccessor>
            failures)
        {
            // Each failing element's geometry is read with default options; elements without
            // geometry are skipped, and only Point objects yield coordinates, so a failing element
            // with no point geometry adds nothing.
            return failures.SelectMany(
                    x => x.GetFailingElementIds()
                        .Select(_doc
                            .GetElement))
                .Select(x => x.get_Geometry(new Options()))
                .Where(x => x != null)
                .SelectMany(x => x)
                .Where(x => x is Point)
                .Cast<Point>()
                .Select(x => x.Coord)
                .ToList();
        }


        private bool IsPointNotOnSurfaceFailure(
            FailureMessageAccessor failureMessageAccessor)
        {
            return _failureDefinitionIds.Any(x =>
                failureMessageAccessor.GetFailureDefinitionId().Equals(x));
        }


        private bool IsPointNotOnSurfaceFailureDefinition(
            FailureMessageAccessor failureMessageAccessor)
        {
            return failureMessageAccessor.GetFailureDefinitionId()
                .Equals(_pointNotInSurfaceFailureDefinitionId);
        }
    }
}
