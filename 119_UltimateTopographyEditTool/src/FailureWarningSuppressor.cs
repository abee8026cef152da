/*
 * Acts as a failures preprocessor that silences a fixed list of failure definitions on
 * transactions it is attached to. Disable_Failure_Message_Window registers the instance on a
 * transaction. When that transaction's failures are processed, PreprocessFailures deletes matching
 * warnings and asks Revit to resolve matching errors. Failures outside the list are left to normal
 * handling. Every path returns Continue, so this preprocessor never requests a rollback.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names


internal sealed class FailureWarningSuppressor : IFailurePreprocessor, IFailuresPreprocessor
{

    /// <summary>
    /// Failure definitions to act on, mixing built-in ids with ids built from fixed GUIDs;
    /// membership is tested with Contains, so their order does not matter.
    /// </summary>
    IList<Autodesk.Revit.DB.FailureDefinitionId> tofailp = new List<Autodesk.Revit.DB.FailureDefinitionId>()
    {
        new FailureDefinitionId(new Guid("0c8ecf7b-903a-41e1-9c43-c76d1e34c094")),
        new FailureDefinitionId(new Guid("95bd7a4b-5a37-4708-a0f1-010fe411eda2")),
        new FailureDefinitionId(new Guid("c1710ab6-7ffb-4ba9-98a2-c825d9842f07")),
        BuiltInFailures.OverlapFailures.FloorsOverlap, // Floors overlap
        BuiltInFailures.FloorFailures.FloorSlopeExceedsThreshold,

        new FailureDefinitionId(new Guid("cde31a8d-c75a-4da7-8b7c-26e74f916370")),

        BuiltInFailures.SlabShapeFailures.SlabShapeWarnVerticesDeleted,

        // Sketch warning
        BuiltInFailures.InaccurateFailures.InaccurateSketchLine,

        // curves overlap

        BuiltInFailures.OverlapFailures.CurvesOverlap,

        // Spot dimension failures

        BuiltInFailures.DimensionFailures.SpotDimensionReferencesNoLongerHorizontal,
        BuiltInFailures.DimensionFailures.SpotDimensionFormerSetMoribundCall,
        BuiltInFailures.DimensionFailures.SpotElevationLostEdgeReferences,
        BuiltInFailures.DimensionFailures.SpotElevationMissesReference,

        new FailureDefinitionId(new Guid("6eecb4ea-915b-46b3-9bd3-b92b96424ddb")),
        new FailureDefinitionId(new Guid("cde31a8d-c75a-4da7-8b7c-26e74f916370")),

        BuiltInFailures.RoofFailures.RoofSlopeExceedsThreshold,
        BuiltInFailures.JoinElementsFailures.JoiningDisjointWarn,
        BuiltInFailures.InfillFailures.InPlaceFamilyNotCuttingHost,
        BuiltInFailures.CutFailures.CutoutNotCuttingAnything,
        BuiltInFailures.CutFailures.CutoutNotCuttingAnythingDeleteOpening
    };


    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        IList<FailureMessageAccessor> failureMessages = failuresAccessor.GetFailureMessages();

        // Only messages whose definition id appears in the list take part; all others pass through
        // untouched.
        var tofail = failuresAccessor.GetFailureMessages().Where(x => tofailp.Contains(x.GetFailureDefinitionId())).ToList();

        // With no matching messages there is nothing to delete or resolve.
        if (CollectionHelper.IsNullOrEmpty(tofail))
        {
            return FailureProcessingResult.Continue;
        }


        // Among the matches, severities other than Error and Warning are neither deleted nor
        // resolved.
        var errors = tofail.Where(x => x.GetSeverity() == FailureSeverity.Error).ToList();

        // Warnings can simply be deleted, whereas errors need a resolution, hence the two separate
        // paths.
        foreach (FailureMessageAccessor fma in tofail.Where(x => x.GetSeverity() == FailureSeverity.Warning))
        {
            failuresAccessor.DeleteWarning(fma);
        }

        if (!CollectionHelper.IsNullOrEmpty(errors))
        {
            failuresAccessor.ResolveFailures(errors);
        }

        if (!CollectionHelper.IsNullOrEmpty(errors))
        {
            return FailureProcessingResult.Continue;
        }

        return FailureProcessingResult.Continue;
    }

    /// <summary>
    /// Call this before the transaction commits, since the options are read when that transaction's
    /// failures are processed.
    /// </summary>
    public void Disable_Failure_Message_Window(Autodesk.Revit.DB.Transaction tr)
    {
        FailureHandlingOptions options = tr.GetFailureHandlingOptions();
        options.SetFailuresPreprocessor(this);
        // Clears failures after a rollback so leftover messages are not posted.
        options.SetClearAfterRollback(true);
        tr.SetFailureHandlingOptions(options);
    }

}
