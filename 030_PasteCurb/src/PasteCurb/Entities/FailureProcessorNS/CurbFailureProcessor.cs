/*
 * Hooks into a Revit transaction's failure handling to catch specific error-severity failures,
 * record what the add-in needs to redo the work, and roll the transaction back. Set must be called
 * on a transaction before it commits, and Revit then calls PreprocessFailures. That method matches
 * each error's definition GUID against two lists. Railing errors yield the railings' boundary
 * curves, and cutout errors yield the ids of elements linked to the failing elements. Both results
 * stay in two shared fields, reset on each Set, and are read through GetResult after the rollback.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Entities.InterfaceMangerNS;
using PasteCurb.Entities.Storages;

namespace PasteCurb.Entities.FailureProcessorNS;

public class CurbFailureProcessor : ICurbFailureProcessor, IFailuresPreprocessor
{
    private Document _doc;
    private IList<IList<Curve>> _curvesToProcess;
    private IList<ElementId> _elsToProcess;

    /// <summary>
    /// Railing and sketch failures whose failing railings are turned into boundary curves in
    /// ErrorFix.
    /// </summary>
    private readonly IList<FailureDefinitionId> _dontDeleteErrorIDs =
        new List<FailureDefinitionId>
        {
            BuiltInFailures.StairRampFailures.BadRailingsError,
            BuiltInFailures.SketchFailures.VarSketchInElementFailure,
            BuiltInFailures.StairRampFailures.CannotCreateRailGeom
        };

    /// <summary>
    /// Cutout failures whose failing elements lead, through the linked-element storage, to the ids
    /// kept in _elsToProcess.
    /// </summary>
    private readonly IList<FailureDefinitionId> _deleteErrorIDs =
        new List<FailureDefinitionId>
        {
            BuiltInFailures.CreationFailures.CannotCreateCutoutError
        };


    #region INTERFACE METHODS

    public void Set(Transaction trans)
    {
        // Fresh lists for each transaction keep results from an earlier commit out of GetResult;
        // if Set is never called, GetResult passes null lists.
        Clear();
        var failureHandlingOptions = trans.GetFailureHandlingOptions();
        failureHandlingOptions.SetFailuresPreprocessor(this);
        trans.SetFailureHandlingOptions(failureHandlingOptions);
    }

    private void Clear()
    {
        _curvesToProcess = new List<IList<Curve>>();
        _elsToProcess = new List<ElementId>();
    }

    public CurbFailureResult GetResult()
    {
        // Read after the transaction has finished; a list is empty when its kind of failure did
        // not occur.
        return new CurbFailureResult(_elsToProcess, _curvesToProcess);
    }

    #endregion


    #region PRIVATE METHODS

    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        _doc = failuresAccessor.GetDocument();

        //NOTE Проверка сообщений об ошибках
        var isWarningConformError = CloseFailedDefinitionIds(failuresAccessor).Any();
        var isErrorConformError = ErrorFailedDefinitionIds(failuresAccessor).Any();

        // With no matching error, the failures go back to Revit's normal handling untouched.
        if (!(isErrorConformError || isWarningConformError))
            return FailureProcessingResult.Continue; //Если не совпадают с ошибками - продолжается обработка

        ConformError(isWarningConformError, isErrorConformError, failuresAccessor);

        // Any matched error rolls the whole transaction back; the collected curves and ids survive
        // in the fields for the caller.
        return FailureProcessingResult.ProceedWithRollBack;
    }

    private void Clear(FailuresAccessor _failuresAccessor)
    {
        _failuresAccessor.DeleteAllWarnings();
    }

    private void ConformError(bool isWarningConformError, bool isErrorConformError,
        FailuresAccessor failuresAccessor)
    {
        // Each branch overwrites only its own list, so when both kinds of error occur, both
        // results are filled.
        if (isErrorConformError)
            ErrorFix(failuresAccessor);
        if (isWarningConformError)
            WarningFix(failuresAccessor);
    }

    private void ErrorFix(FailuresAccessor failuresAccessor)
    {
        var errors = ErrorFailedDefinitionIds(failuresAccessor);

        // Failing ids and boundaries are read before ResolveFailures runs.
        _curvesToProcess = GetArcsFromElementIds(errors);

        failuresAccessor.ResolveFailures(errors);
    }

    private IList<ElementId> GetIdsFromArcs(IList<IList<Curve>> arcs)
    {
        return arcs.Select(InterfaceManager.CreateDirShape).ToList();
    }

    private IList<FailureMessageAccessor> ErrorFailedDefinitionIds(FailuresAccessor failuresAccessor)
    {
        return failuresAccessor.GetFailureMessages(FailureSeverity.Error)
            .Where<FailureMessageAccessor>(HasId)
            .ToList();
    }

    private IList<IList<Curve>> GetArcsFromElementIds(IList<FailureMessageAccessor> errors)
    {
        var ids = GetIdsForTessellate(errors);
        return GetBoundaryCurves(ids);
    }

    private IList<ElementId> GetIdsForTessellate(IList<FailureMessageAccessor> errors)
    {
        // Distinct stops a railing named by several messages from yielding its boundary twice.
        return errors.SelectMany(e => e.GetFailingElementIds()).Distinct().ToList();
    }

    private IList<IList<Curve>> GetBoundaryCurves(IList<ElementId> ids)
    {
        // Ids that are not railings, including ones that resolve to no element, are dropped by the
        // type test.
        var elems = ids
            .Select(_doc.GetElement)
            .Where(e => e is Railing)
            .Cast<Railing>()
            .ToList();

        return elems.Select(RailingToOpeningIdentityStorage.GetBoundary).ToList()!;
    }

    private void WarningFix(FailuresAccessor failuresAccessor)
    {
        var warnings = CloseFailedDefinitionIds(failuresAccessor);
        var ids = GetIdsForDeletion(warnings);
        var elList = ids;
        // Each failing element expands to the ids its linked-element storage records. These are
        // looked up as unique ids and de-duplicated, and any that no longer resolve are skipped.
        _elsToProcess = GetIdsForHighlite(elList);
        failuresAccessor.ResolveFailures(warnings);
    }

    private IList<FailureMessageAccessor> CloseFailedDefinitionIds(FailuresAccessor _failuresAccessor)
    {
        // Only error-severity messages are searched, so a cutout failure reported at another
        // severity is not matched.
        return _failuresAccessor.GetFailureMessages(FailureSeverity.Error).Where<FailureMessageAccessor>(HasDeleteId).ToList();
    }

    private IEnumerable<Element> GetIdsForDeletion(IList<FailureMessageAccessor> _failedMessages)
    {
        return _failedMessages.SelectMany(e => e.GetFailingElementIds()).Select(_doc.GetElement).ToList();
    }

    private IList<ElementId> GetIdsForHighlite(IEnumerable<Element> _elements)
    {
        return _elements.SelectMany(RailingToOpeningIdentityStorageV2.GetLinkedElementsId).Distinct().Select(GetElem)
            .Where(e => e != null).Select(e => e.Id).ToList();
    }

    #endregion

    #region DEF MATCHING

    private bool HasId(FailureMessageAccessor i)
    {
        // Definitions are compared by GUID alone.
        return _dontDeleteErrorIDs.Any(dontDeletionId => dontDeletionId.Guid == i.GetFailureDefinitionId().Guid);
    }

    private bool HasDeleteId(FailureMessageAccessor i)
    {
        return _deleteErrorIDs.Any(deleteId => deleteId.Guid == i.GetFailureDefinitionId().Guid);
    }

    #endregion
    
    private Element GetElem(string elemId)
    {
        return _doc.GetElement(elemId);
    }
}
