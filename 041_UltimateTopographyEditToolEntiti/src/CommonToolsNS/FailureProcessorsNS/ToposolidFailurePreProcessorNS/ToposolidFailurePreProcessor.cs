/*
 * Serves as the failures preprocessor for toposolid edits. Set attaches it to a transaction, asks
 * Revit to clear failures after a rollback, and resets the slab-shape flag. PreprocessFailures
 * matches messages against a fixed id list and continues if none match. Otherwise it records
 * whether a slab shape edit error occurred, deletes matched messages of document-corruption
 * severity, and resolves matched warnings. When any warnings matched it requests rollback, and
 * IsSlabShapeEditorFailed then exposes the flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS
{
    internal class ToposolidFailurePreProcessor : IToposolidFailurePreProcessor
    {
        private bool _isSlabShapeEditoFailed;

        /// <summary>
        /// Ids handled by this processor; Contains compares by id equality, so a repeated entry
        /// changes nothing.
        /// </summary>
        private IList<FailureDefinitionId> _idsToResolve = new List<FailureDefinitionId>
        {
            new FailureDefinitionId(new Guid("0aa158ea-081e-4e3d-8d44-58b02549c374")), //Can't create/delete because result would self-intersect.
            new FailureDefinitionId(new Guid("b7562d70-efa3-4a8b-80ad-93c87b8b93d2")), //One or more of the objects involved in the operation have been deleted.
            new FailureDefinitionId(new Guid("74780844-ed71-46d0-b514-0b27cbc9be29")), //Sketch lines too close to vertical
            new FailureDefinitionId(new Guid("74780844-ed71-46d0-b514-0b27cbc9be28")), // Inaccurate sketch lines
            BuiltInFailures.SlabShapeFailures.SlabShapeWarnVerticesDeleted,
            BuiltInFailures.InaccurateFailures.InaccurateSketchLine,
            BuiltInFailures.OverlapFailures.CurvesOverlap,
            BuiltInFailures.SlabShapeFailures.SlabShapeEditFailedError,
            BuiltInFailures.DimensionFailures.SpotDimensionReferencesNoLongerHorizontal,
            BuiltInFailures.DimensionFailures.SpotDimensionFormerSetMoribundCall,
            BuiltInFailures.DimensionFailures.SpotElevationLostEdgeReferences,
            BuiltInFailures.DimensionFailures.SpotElevationMissesReference,
            new FailureDefinitionId(new Guid("74788844-ed71-46d0-b514-0b27cbc9beed")), //No references
            new FailureDefinitionId(new Guid("74780844-ed71-46d0-b514-0b27cbc9be28")), // Inaccurate sketch lines
              BuiltInFailures.JoinElementsFailures.JoiningDisjointWarn,
            BuiltInFailures.InfillFailures.InPlaceFamilyNotCuttingHost,
            BuiltInFailures.CutFailures.CutoutNotCuttingAnything,
            BuiltInFailures.CutFailures.CutoutNotCuttingAnythingDeleteOpening,
        };

        public void Set(Transaction transaction)
        {
            var options = transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(this);
            options.SetClearAfterRollback(true);
            // Resetting per transaction keeps the flag tied to the current edit only.
            this._isSlabShapeEditoFailed = false;

            transaction.SetFailureHandlingOptions(options);
        }

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            var mesages = failuresAccessor.GetFailureMessages();

            var ids = mesages.Select(s => s.GetFailureDefinitionId().Guid.ToString()).ToList();
            var text = mesages.Select(s => s.GetDescriptionText()).ToList();

            // Messages whose ids are absent from the list are never touched.
            var failList = failuresAccessor.GetFailureMessages().Where(x => this._idsToResolve.Contains(x.GetFailureDefinitionId())).ToList();

            if (failList.Any() == false)
                return FailureProcessingResult.Continue;

            // The flag is checked across all messages, but it is only set once at least one listed
            // failure is present; otherwise it stays false from Set.
            this._isSlabShapeEditoFailed = mesages.Any(x => x.GetFailureDefinitionId().Equals(BuiltInFailures.SlabShapeFailures.SlabShapeEditFailedError));

            // Only warnings are resolved; matched errors of other severities remain unresolved.
            var warnings = failList.Where(x => x.GetSeverity().Equals(FailureSeverity.Warning)).ToList();

            foreach (var failureMessageAccessor in failList.Where(x => x.GetSeverity().Equals(FailureSeverity.DocumentCorruption)))
            {
                failuresAccessor.DeleteWarning(failureMessageAccessor);
            }

            // The doubled comparison evaluates to true exactly when warnings is non-empty.
            if (warnings.Any() == false == false)
            {
                failuresAccessor.ResolveFailures(warnings);
            }

            // Example: a single matched error with no warning returns Continue, while one matched
            // warning is resolved and then leads to ProceedWithRollBack.
            if (warnings.Any() == false) return FailureProcessingResult.Continue;

            return FailureProcessingResult.ProceedWithRollBack;
        }

        public bool IsSlabShapeEditorFailed => this._isSlabShapeEditoFailed;
    }
}
