/*
 * Takes part in a Revit transaction's failure handling for topography edits and records whether
 * cutting or the slab-shape edit failed. Set attaches the instance to a transaction and clears
 * both flags, so it must run before that transaction commits. PreprocessFailures then rolls back
 * on any failure from the rollback list. Otherwise it deletes or resolves failures from the
 * handled list and lets the rest proceed. Callers read IsCuttingFailed and IsSlabShapeEditorFailed
 * after the commit to learn what happened.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using System;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class FailureWarningPreprocessor : FailureContext, TransactionSetter, IFailuresPreprocessor
{
	/// <summary>
	/// Only set while handled failures are present; otherwise it keeps the value set by Set or by
	/// an earlier pass.
	/// </summary>
	private bool isSlabShapeEditorFailed;

	/// <summary>
	/// Only ever set to true during preprocessing; Set is the only place that clears it.
	/// </summary>
	private bool isCuttingFailed;

	private IList<FailureDefinitionId> handledFailureIds;

	private IList<FailureDefinitionId> rollbackFailureIds;

	public FailureWarningPreprocessor()
	{
		// Failures in this list are treated as expected side effects of surface edits. If any of
		// them is present, PreprocessFailures deletes or resolves it and does not escalate. One GUID
		// lookup appears twice; Contains matches either entry the same way.
		this.handledFailureIds = new List<FailureDefinitionId>()
		{
			new FailureDefinitionId(new Guid(StringResolver.Lookup2(-1193620106))),
			new FailureDefinitionId(new Guid(StringResolver.Lookup2(-1193620181))),
			new FailureDefinitionId(new Guid(StringResolver.Lookup2(-1193620196))),
			new FailureDefinitionId(new Guid(StringResolver.Lookup2(-1193619983))),
			BuiltInFailures.SlabShapeFailures.SlabShapeWarnVerticesDeleted,
			BuiltInFailures.InaccurateFailures.InaccurateSketchLine,
			BuiltInFailures.OverlapFailures.CurvesOverlap,
			BuiltInFailures.OverlapFailures.SubregionOverlap,
			BuiltInFailures.SlabShapeFailures.SlabShapeEditFailedError,
			BuiltInFailures.DimensionFailures.SpotDimensionReferencesNoLongerHorizontal,
			BuiltInFailures.DimensionFailures.SpotDimensionFormerSetMoribundCall,
			BuiltInFailures.DimensionFailures.SpotElevationLostEdgeReferences,
			BuiltInFailures.DimensionFailures.SpotElevationMissesReference,
			new FailureDefinitionId(new Guid(StringResolver.Lookup2(-1193620054))),
			new FailureDefinitionId(new Guid(StringResolver.Lookup2(-1193619983))),
			BuiltInFailures.JoinElementsFailures.JoiningDisjointWarn,
			BuiltInFailures.InfillFailures.InPlaceFamilyNotCuttingHost,
			BuiltInFailures.CutFailures.CutoutNotCuttingAnything,
			BuiltInFailures.CutFailures.CutoutNotCuttingAnythingDeleteOpening
		};
		// Failures that abort the whole transaction instead of being cleaned up; there are two,
		// one for cutting and one for sub-region creation.
		this.rollbackFailureIds = new List<FailureDefinitionId>()
		{
			BuiltInFailures.CutFailures.CannotCutJoinedElement,
			BuiltInFailures.SubRegionFailures.CreateSubRegionFailed
		};
	}

	private bool IsRollbackFailure(FailureMessageAccessor message)
	{
		return this.rollbackFailureIds.Contains(message.GetFailureDefinitionId());
	}

	private bool IsHandledFailure(FailureMessageAccessor message)
	{
		return this.handledFailureIds.Contains(message.GetFailureDefinitionId());
	}

	public void Set(Transaction transaction)
	{
		// Registers this instance as the transaction's preprocessor; the options are written back
		// because changing the retrieved copy alone has no effect.
		FailureHandlingOptions failureHandlingOption = transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(this);
		// Clears failure messages after a rollback, so a rolled-back edit leaves no leftover
		// warnings.
		failureHandlingOption.SetClearAfterRollback(true);
		transaction.SetFailureHandlingOptions(failureHandlingOption);
		// Both flags start each transaction false, because PreprocessFailures can leave earlier
		// values in place.
		this.isSlabShapeEditorFailed = false;
		this.isCuttingFailed = false;
	}

	public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
	{
		IList<FailureMessageAccessor> failureMessages = failuresAccessor.GetFailureMessages();
		// The rollback check runs before anything else, so a rollback failure wins even when
		// handled failures are also present.
		if (Enumerable.Any<FailureMessageAccessor>(failuresAccessor.GetFailureMessages(), new Func<FailureMessageAccessor, bool>(this.IsRollbackFailure)))
		{
			this.isCuttingFailed = true;
			return FailureProcessingResult.ProceedWithRollBack;
		}
		List<FailureMessageAccessor> list = Enumerable.ToList<FailureMessageAccessor>(Enumerable.Where<FailureMessageAccessor>(failuresAccessor.GetFailureMessages(), new Func<FailureMessageAccessor, bool>(this.IsHandledFailure)));
		// If no handled failure is present, the method returns Continue at once. The slab-shape
		// flag, deletion and resolution below then run only when the handled list is not empty.
		if (CollectionHelper.IsNullOrEmpty<FailureMessageAccessor>(list))
		{
			return FailureProcessingResult.Continue;
		}
		// The predicate scans every message, not only the handled ones, but this line runs only
		// when at least one handled failure exists.
		this.isSlabShapeEditorFailed = Enumerable.Any<FailureMessageAccessor>(failureMessages, FailureMessageCache.anyMessagePredicate ?? (FailureMessageCache.anyMessagePredicate = new Func<FailureMessageAccessor, bool>(FailureMessageCache.Instance.IsAnyMessage)));
		// From the handled failures, the resolvable ones are collected for resolution and the
		// deletable ones are removed as warnings in the loop below.
		List<FailureMessageAccessor> list1 = Enumerable.ToList<FailureMessageAccessor>(Enumerable.Where<FailureMessageAccessor>(list, FailureMessageCache.resolvableMessagePredicate ?? (FailureMessageCache.resolvableMessagePredicate = new Func<FailureMessageAccessor, bool>(FailureMessageCache.Instance.IsResolvable))));
		foreach (FailureMessageAccessor failureMessageAccessor in Enumerable.Where<FailureMessageAccessor>(list, FailureMessageCache.deletableMessagePredicate ?? (FailureMessageCache.deletableMessagePredicate = new Func<FailureMessageAccessor, bool>(FailureMessageCache.Instance.IsDeletable))))
		{
			failuresAccessor.DeleteWarning(failureMessageAccessor);
		}
		if (!CollectionHelper.IsNullOrEmpty<FailureMessageAccessor>(list1))
		{
			failuresAccessor.ResolveFailures(list1);
		}
		// With nothing to resolve, the commit goes ahead. After a resolution the method returns
		// Continue instead.
		if (CollectionHelper.IsNullOrEmpty<FailureMessageAccessor>(list1))
		{
			return FailureProcessingResult.ProceedWithCommit;
		}
		return FailureProcessingResult.Continue;
	}

	/// <summary>
	/// Meaningful only after the transaction set through Set has been processed.
	/// </summary>
	public bool IsSlabShapeEditorFailed
	{
		get
		{
			return this.isSlabShapeEditorFailed;
		}
	}

	/// <summary>
	/// True once a rollback-list failure has caused a rollback since the last call to Set.
	/// </summary>
	public bool IsCuttingFailed
	{
		get
		{
			return this.isCuttingFailed;
		}
	}

	private sealed partial class FailureMessageCache
	{
		/// <summary>
		/// Holds the three predicate delegates, each created on first use and then shared by every
		/// instance.
		/// </summary>
		public static readonly FailureMessageCache Instance = new FailureMessageCache();

		public static Func<FailureMessageAccessor, bool> anyMessagePredicate;

		public static Func<FailureMessageAccessor, bool> resolvableMessagePredicate;

		public static Func<FailureMessageAccessor, bool> deletableMessagePredicate;
	}
}
