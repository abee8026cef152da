/*
 * Attaches itself to a transaction as its failures preprocessor and, when Revit reports failures,
 * either rolls back or settles them quietly. Cutting failures force a rollback. Failures on the
 * slab-shape list have their warnings deleted and their errors resolved, and the outcome is kept
 * in two flags. Set must run on each transaction before commit, since it also clears both flags,
 * and the flags are read after the commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FailureSuppressor : ContourStorage, IFailureHandler, IFailuresPreprocessor
{
    private bool isSlabShapeEditorFailed;
    private bool isCuttingFailed;
    /// <summary>
    /// Failure ids are compared by value through Contains. Listed warnings are deleted and listed
    /// errors are resolved, while any other failure is left for Revit to handle.
    /// </summary>
    private IList<FailureDefinitionId> slabShapeEditorFailedMessages = new List<FailureDefinitionId>()
          {
                new FailureDefinitionId(new Guid("8c681cab-8d39-4657-a4d9-499697c6f0cd")),
                new FailureDefinitionId(new Guid("4f2db4cc-9a87-4f5b-9b21-daa9d08e75f3")),
                new FailureDefinitionId(new Guid("a78a1684-4800-4ad8-a0b0-e609b26b237f")),
                new FailureDefinitionId(new Guid("8ecf682e-495e-4ed2-9581-cb3c5d7e2eef")),
                BuiltInFailures.SlabShapeFailures.SlabShapeWarnVerticesDeleted,
                BuiltInFailures.InaccurateFailures.InaccurateSketchLine,
                BuiltInFailures.OverlapFailures.CurvesOverlap,
                BuiltInFailures.OverlapFailures.SubregionOverlap,
                BuiltInFailures.SlabShapeFailures.SlabShapeEditFailedError,
                BuiltInFailures.DimensionFailures.SpotDimensionReferencesNoLongerHorizontal,
                BuiltInFailures.DimensionFailures.SpotDimensionFormerSetMoribundCall,
                BuiltInFailures.DimensionFailures.SpotElevationLostEdgeReferences,
                BuiltInFailures.DimensionFailures.SpotElevationMissesReference,
                new FailureDefinitionId(new Guid("d30a9035-0ed1-412f-97c9-2108af3c2cae")),
                new FailureDefinitionId(new Guid("8ecf682e-495e-4ed2-9581-cb3c5d7e2eef")),
                BuiltInFailures.JoinElementsFailures.JoiningDisjointWarn,
                BuiltInFailures.InfillFailures.InPlaceFamilyNotCuttingHost,
                BuiltInFailures.CutFailures.CutoutNotCuttingAnything,
                BuiltInFailures.CutFailures.CutoutNotCuttingAnythingDeleteOpening,
          };
    /// <summary>
    /// Any of these in a batch makes PreprocessFailures roll back the transaction and set
    /// IsCuttingFailed.
    /// </summary>
    private IList<FailureDefinitionId> cuttingFailedMessages = new List<FailureDefinitionId>()
          {
                BuiltInFailures.CutFailures.CannotCutJoinedElement,
                BuiltInFailures.SubRegionFailures.CreateSubRegionFailed,
          };
    public void Set(Transaction tx)
    {
        FailureHandlingOptions FailureOptions = tx.GetFailureHandlingOptions()
            .SetFailuresPreprocessor(this);
        // Failures that caused a rollback are cleared instead of being kept after it.
        FailureOptions.SetClearAfterRollback(true);
        tx.SetFailureHandlingOptions(FailureOptions);

        // Both flags are reset for each transaction, so a reused instance reports only the latest
        // one.
        isSlabShapeEditorFailed = false;
        isCuttingFailed = false;
    }
    public FailureProcessingResult PreprocessFailures(FailuresAccessor failureAccessor)
    {
        var failList = failureAccessor.GetFailureMessages();
        failList.Select(item => item.GetDescriptionText()).ToList();
        failList.Select(item => item.GetFailureDefinitionId().Guid.ToString()).ToList();

        // Checked before the slab-shape list, so when both kinds occur the rollback wins and
        // IsSlabShapeEditorFailed stays false.
        if (failureAccessor.GetFailureMessages().Any(item2 => cuttingFailedMessages.Contains(item2.GetFailureDefinitionId())))
        {
            isCuttingFailed = true;
            return FailureProcessingResult.ProceedWithRollBack;
        }

        var fail = failureAccessor.GetFailureMessages()
          .Where(item2 => slabShapeEditorFailedMessages.Contains(item2.GetFailureDefinitionId()))
          .ToList();
        if (!fail.Any()) return FailureProcessingResult.Continue;

        // Looks at every message, not only the listed ones. Example: a listed warning plus an
        // unlisted error sets the flag to true, yet realfail stays empty and the method returns
        // Continue.
        isSlabShapeEditorFailed = failList.Any(item3 => item3.GetSeverity() == FailureSeverity.Error);
        var realfail = fail.Where(item3 => item3.GetSeverity() == FailureSeverity.Error).ToList();
        foreach (var item in fail.Where(item4 => item4.GetSeverity() == FailureSeverity.Warning))
        {
            // Warnings can be deleted outright, but errors cannot, so errors go to ResolveFailures
            // instead.
            failureAccessor.DeleteWarning(item);
        }
        if (realfail.Any())
        {
            // Applies each error's default resolution.
            failureAccessor.ResolveFailures(realfail);
        }
        if (!realfail.Any()) return FailureProcessingResult.Continue;
        // Resolved errors require ProceedWithCommit so that Revit runs the commit again with the
        // resolutions applied.
        return FailureProcessingResult.ProceedWithCommit;
    }
    public bool IsSlabShapeEditorFailed => isSlabShapeEditorFailed;
    public bool IsCuttingFailed => isCuttingFailed;
}
