/*
 * Failure preprocessor that silences a fixed set of floor, overlap, slope, spot dimension, join
 * and cut failures during a transaction. Matching messages that have no resolutions are deleted as
 * warnings, and matching messages that have resolutions are resolved. All other messages are left
 * to normal failure handling.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FloorFailurePreprocessor : IFailureHandler2, IFailuresPreprocessor
{        
    /// <summary>
    /// Lists the failure definitions to silence. They are matched only by Guid, and the list mixes
    /// built-in ids with raw Guids.
    /// </summary>
    private IList<FailureDefinitionId> SwallowMessagesGUID = new List<FailureDefinitionId>()
    {
        new FailureDefinitionId(new Guid("8e79d91b-e694-4d87-9f1c-1288e78ff51c")),
        new FailureDefinitionId(new Guid("071b221b-3d81-4d65-896c-8c3f2a7f7430")),
        new FailureDefinitionId(new Guid("8b4558dc-c5b5-4a42-b42c-c49514730465")),
        BuiltInFailures.OverlapFailures.FloorsOverlap,
        BuiltInFailures.FloorFailures.FloorSlopeExceedsThreshold,
        new FailureDefinitionId(new Guid("4c989e59-0f16-4b84-a19e-735d8f803f49")),
        BuiltInFailures.SlabShapeFailures.SlabShapeWarnVerticesDeleted,
        BuiltInFailures.InaccurateFailures.InaccurateSketchLine,
        BuiltInFailures.OverlapFailures.CurvesOverlap,
        BuiltInFailures.DimensionFailures.SpotDimensionReferencesNoLongerHorizontal,
        BuiltInFailures.DimensionFailures.SpotDimensionFormerSetMoribundCall,
        BuiltInFailures.DimensionFailures.SpotElevationLostEdgeReferences,
        BuiltInFailures.DimensionFailures.SpotElevationMissesReference,
        new FailureDefinitionId(new Guid("b59e0142-e0ce-4f35-aace-f033d53d0b7f")),
        new FailureDefinitionId(new Guid("4c989e59-0f16-4b84-a19e-735d8f803f49")),
        BuiltInFailures.RoofFailures.RoofSlopeExceedsThreshold,
        BuiltInFailures.JoinElementsFailures.JoiningDisjointWarn,
        BuiltInFailures.InfillFailures.InPlaceFamilyNotCuttingHost,
        BuiltInFailures.CutFailures.CutoutNotCuttingAnything,
         BuiltInFailures.CutFailures.CutoutNotCuttingAnythingDeleteOpening            
    };

    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        IEnumerable<FailureMessageAccessor> failureMesages311TotalArray = failuresAccessor.GetFailureMessages();

        IList<FailureMessageAccessor> failureMesages311Filtered = failuresAccessor.GetFailureMessages().Where(e => SwallowMessagesGUID.Any(t => t.Guid.Equals(e.GetFailureDefinitionId().Guid))).ToList();

        // When nothing matches, processing continues untouched.
        if (!failureMesages311Filtered.Any()) return FailureProcessingResult.Continue;

        // Matches are split by HasResolutions. Messages with resolutions are resolved below, and
        // the rest can only be deleted as warnings.
        IList<FailureMessageAccessor> failureMesages311FilteredTransaction = failureMesages311Filtered.Where(e => e.HasResolutions() == true).ToList();

        IList<FailureMessageAccessor> failureMesages311FilteredCatalog = failureMesages311Filtered.Where(e => e.HasResolutions() == false).ToList();

        foreach (FailureMessageAccessor failureMessage in failureMesages311FilteredCatalog)
        {
            failuresAccessor.DeleteWarning(failureMessage);
        }

        if (failureMesages311FilteredTransaction.Any())
        {
            // ResolveFailures applies each message's chosen or default resolution, so only
            // messages that have resolutions are passed to it.
            failuresAccessor.ResolveFailures(failureMesages311FilteredTransaction);      
        }


        // Example: two matching warnings with no resolvable messages are both deleted and the
        // result is Continue. One matching resolvable message gives ProceedWithCommit, so the
        // commit goes on with the resolution applied.
        if (!failureMesages311FilteredTransaction.Any()) return FailureProcessingResult.Continue;         
        return FailureProcessingResult.ProceedWithCommit;
        
    }
}
