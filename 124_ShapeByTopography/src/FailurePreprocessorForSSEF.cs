/*
 * Filters the failures Revit reports while a transaction that edits a slab shape is committed.
 * SetToTran attaches the instance to a transaction and clears a sticky flag. PreprocessFailures
 * then deletes warnings. When a failure from a fixed list of definitions appears, it resolves the
 * error-severity messages, asks for a rollback and records whether the slab shape edit itself
 * failed. Call SetToTran before committing, then read IsSlabShapeEditorFailed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ShapeByTopography
{
  public class FailurePreprocessorForSSEF : IFailuresPreprocessor
  {
    const string
    SEType_SpotDimensionOnModelEdge = "2d964732-b38b-49cf-81d8-41ca68fa637e",
    SEType_SpotDimensionCurveNotOnPlane = "f855c9ab-9cad-4f45-bc75-5385173897bf",
    SEType_SpotDimensionPositionedIncorrectly = "f7ddfead-17c5-41c7-8e7e-c9422c269bf3",
    SEType_SpotDimensionCannotReadOffCurve = "13442e99-350e-4378-a84f-8ea00eb80914",
    SEType_SpotElevationPositionedIncorrectly = "8de012da-e6bf-47c0-8e8a-db3bcc048392";
    /// <summary>
    /// Set once a SlabShapeEditFailedError is seen and kept through later preprocessing passes.
    /// Only SetToTran clears it.
    /// </summary>
    private bool isSlabShapeEditFailed;

    /// <summary>
    /// Definitions whose presence among the messages makes PreprocessFailures resolve errors and
    /// roll back; only membership is tested.
    /// </summary>
    private IList<FailureDefinitionId> failureDefinitionIds;

    public FailurePreprocessorForSSEF()
    {
      failureDefinitionIds = new List<FailureDefinitionId>
        {
          new FailureDefinitionId(new Guid(SEType_SpotDimensionOnModelEdge)),
          new FailureDefinitionId(new Guid(SEType_SpotDimensionCannotReadOffCurve)),
          new FailureDefinitionId(new Guid(SEType_SpotDimensionCurveNotOnPlane)),
          new FailureDefinitionId(new Guid(SEType_SpotDimensionPositionedIncorrectly)),
          BuiltInFailures.SlabShapeFailures.SlabShapeWarnVerticesDeleted,
          BuiltInFailures.InaccurateFailures.InaccurateSketchLine,
          BuiltInFailures.OverlapFailures.CurvesOverlap,
          BuiltInFailures.SlabShapeFailures.SlabShapeEditFailedError,
          BuiltInFailures.DimensionFailures.SpotDimensionReferencesNoLongerHorizontal,
          BuiltInFailures.DimensionFailures.SpotDimensionFormerSetMoribundCall,
          BuiltInFailures.DimensionFailures.SpotElevationLostEdgeReferences,
          BuiltInFailures.DimensionFailures.SpotElevationMissesReference,
          new FailureDefinitionId(new Guid(SEType_SpotElevationPositionedIncorrectly)),
          new FailureDefinitionId(new Guid(SEType_SpotDimensionPositionedIncorrectly)),
          BuiltInFailures.JoinElementsFailures.JoiningDisjointWarn,
          BuiltInFailures.InfillFailures.InPlaceFamilyNotCuttingHost,
          BuiltInFailures.CutFailures.CutoutNotCuttingAnything,
          BuiltInFailures.CutFailures.CutoutNotCuttingAnythingDeleteOpening,
          new FailureDefinitionId(new Guid("1e7d4502-a6f4-44bd-a455-fa50de0c0cf3"))
        };
    }

    public void SetToTran(Transaction transaction)
    {
      FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(this);
      // With this option set, failures are cleared once the transaction rolls back instead of
      // being kept.
      failureHandlingOptions.SetClearAfterRollback(true);
      transaction.SetFailureHandlingOptions(failureHandlingOptions);

      // Resets the flag so a result from an earlier transaction does not carry into this one.
      isSlabShapeEditFailed = false;
    }

    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
      // Snapshot taken before any warning is deleted; it is later used only to look for the
      // slab-shape error.
      IList<FailureMessageAccessor> fmAccesors = failuresAccessor.GetFailureMessages();

      List<FailureMessageAccessor> fmas = failuresAccessor.GetFailureMessages().Where(a => a.GetSeverity().Equals(FailureSeverity.Warning)).ToList();
      foreach (FailureMessageAccessor a in fmas)
      {
        failuresAccessor.DeleteWarning(a);
      }

      // When any warning was found the method returns here, so errors present alongside it are not
      // examined in this pass.
      if (fmas.Any())
      {
        return FailureProcessingResult.ProceedWithCommit;
      }

      List<FailureMessageAccessor> errorList = failuresAccessor.GetFailureMessages().Where(IsErrorInIFailureDefinitionIdList).ToList();

      // If none of the listed definitions is present, every failure, errors included, passes
      // through untouched.
      if (!errorList.Any())
        return FailureProcessingResult.Continue;

      // Sticky: once true it stays true until SetToTran runs again.
      if (!isSlabShapeEditFailed)
      {
        isSlabShapeEditFailed = fmAccesors.Any(a => a.GetFailureDefinitionId().Equals(BuiltInFailures.SlabShapeFailures.SlabShapeEditFailedError));
      }

      List<FailureMessageAccessor> fmasList = failuresAccessor.GetFailureMessages().Where(a => a.GetSeverity().Equals(FailureSeverity.Error)).ToList();
      // Every error-severity message except the slab-shape error is resolved, including ones
      // outside the definition list, once any listed definition appeared. For example, a listed
      // error plus the slab-shape error resolves the first and rolls back, while the slab-shape
      // error alone returns Continue.
      List<FailureMessageAccessor> toResolve = fmasList.Where(a => !a.GetFailureDefinitionId().Equals(BuiltInFailures.SlabShapeFailures.SlabShapeEditFailedError)).ToList();
      if (toResolve.Any())
      {
        failuresAccessor.ResolveFailures(toResolve);
      }

      if (toResolve.Any())
      {
        return FailureProcessingResult.ProceedWithRollBack;
      }
      return FailureProcessingResult.Continue;
    }

    public bool IsSlabShapeEditorFailed()
    {
      return isSlabShapeEditFailed;
    }

    /// <summary>
    /// Matches on the failure definition id only, whatever the severity.
    /// </summary>
    private bool IsErrorInIFailureDefinitionIdList(FailureMessageAccessor a)
    {
      return failureDefinitionIds.Contains(a.GetFailureDefinitionId());
    }
  }
}
