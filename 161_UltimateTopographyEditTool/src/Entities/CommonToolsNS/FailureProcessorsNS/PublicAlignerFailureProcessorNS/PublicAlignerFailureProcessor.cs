/*
 * Lets a Revit transaction absorb a fixed set of failures without prompting the user. Set installs
 * this object as the transaction's failures preprocessor, and Revit then calls PreprocessFailures
 * when the transaction posts failures. Messages whose definition id is in the list are split by
 * severity: matching warnings are deleted, and matching errors are resolved before the transaction
 * is rolled back. Messages that are not in the list are left to Revit's normal handling.
 */
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.PublicAlignerFailureProcessorNS
{
	internal class PublicAlignerFailureProcessor : IPublicAlignerFailureProcessor
    {
		/// <summary>
		/// Holds raw GUID ids alongside BuiltInFailures constants. PreprocessFailures matches
		/// messages against this list through FailureDefinitionId equality.
		/// </summary>
		IList<FailureDefinitionId> _idsToResolve = new List<FailureDefinitionId>()
        {
			new FailureDefinitionId(new System.Guid("93227466-b58d-4309-8dcd-4c9d04efb25c")),
			new FailureDefinitionId(new System.Guid("20218f0c-8c4c-45e3-898f-057009190c8d")),
			new FailureDefinitionId(new System.Guid("09465490-48d6-4779-9933-15b8512d9244")),
            BuiltInFailures.OverlapFailures.FloorsOverlap,
			BuiltInFailures.FloorFailures.FloorSlopeExceedsThreshold,
			new FailureDefinitionId(new System.Guid("f4a67499-9b17-474f-8b7a-7f23d1ec83c0")),
            BuiltInFailures.SlabShapeFailures.SlabShapeWarnVerticesDeleted,
            BuiltInFailures.InaccurateFailures.InaccurateSketchLine,
            BuiltInFailures.OverlapFailures.CurvesOverlap,
            BuiltInFailures.DimensionFailures.SpotDimensionReferencesNoLongerHorizontal,
            BuiltInFailures.DimensionFailures.SpotDimensionFormerSetMoribundCall,
			BuiltInFailures.DimensionFailures.SpotElevationLostEdgeReferences,
			BuiltInFailures.DimensionFailures.SpotElevationMissesReference,
            new FailureDefinitionId(new System.Guid("7a3acbc1-51d3-4bcd-8b0f-ce7c92ba3ce3")),
			new FailureDefinitionId(new System.Guid("f4a67499-9b17-474f-8b7a-7f23d1ec83c0")),
            BuiltInFailures.RoofFailures.RoofSlopeExceedsThreshold,
            BuiltInFailures.JoinElementsFailures.JoiningDisjointWarn,
            BuiltInFailures.InfillFailures.InPlaceFamilyNotCuttingHost,
            BuiltInFailures.CutFailures.CutoutNotCuttingAnything,
			BuiltInFailures.CutFailures.CutoutNotCuttingAnythingDeleteOpening,
        };

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            failuresAccessor.GetFailureMessages();

			var targetFailures = failuresAccessor
                .GetFailureMessages()
                .Where(x => _idsToResolve.Contains(x.GetFailureDefinitionId())).ToList();

            // With no listed failures, Continue hands every message back to Revit unchanged.
            if (!targetFailures.Any())
                return FailureProcessingResult.Continue;

            // Only listed messages of Error severity are collected here, and only listed Warnings
            // are deleted below. Listed messages of any other severity are left in place.
            var warms = targetFailures.Where(x => x.GetSeverity().Equals(FailureSeverity.Error)).ToList();

            foreach (FailureMessageAccessor failureMessageAccessor in targetFailures.Where(x => x.GetSeverity().Equals(FailureSeverity.Warning)))
            {
                failuresAccessor.DeleteWarning(failureMessageAccessor);
            }

            // For example, one listed warning plus one listed error leads to the warning being
            // deleted, the error resolved and a rollback. Listed warnings alone are deleted and
            // the method returns Continue, so the transaction can still commit.
            if (warms.Any())
            {
                failuresAccessor.ResolveFailures(warms);

				return FailureProcessingResult.ProceedWithRollBack;
            }

            return FailureProcessingResult.Continue;
        }

        public void Set(Transaction transaction)
        {
            // Call this before the transaction commits, because Revit reads the failure handling
            // options when failures are processed at commit.
            FailureHandlingOptions failureHandlingOptions = transaction
                .GetFailureHandlingOptions()
                .SetFailuresPreprocessor(this);

			transaction.SetFailureHandlingOptions(failureHandlingOptions);
            failureHandlingOptions.SetClearAfterRollback(true);
		}
	}
}
