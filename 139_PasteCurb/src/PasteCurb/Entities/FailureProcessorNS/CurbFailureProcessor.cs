/*
 * Installs itself as a transaction's failures preprocessor and, when the commit reports selected
 * railing or cutout errors, records data from the failing elements and resolves those errors so
 * the commit can proceed. Set must be called before the transaction commits, and it clears earlier
 * results. During PreprocessFailures, railing errors capture the paths of the failing railings,
 * and cutout errors collect the elements linked to the failing elements through the identity
 * storage. GetResult hands both lists out afterwards, and each processing pass overwrites them.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Entities.InterfaceMangerNS;
using PasteCurb.Entities.Storages;
using Element = Autodesk.Revit.DB.Element;

namespace PasteCurb.Entities.FailureProcessorNS;

public class CurbFailureProcessor : ICurbFailureProcessor, IFailuresPreprocessor
{
    /// <summary>
    /// Messages with any of these definitions trigger the railing path capture.
    /// </summary>
    private readonly IList<FailureDefinitionId> _failureDefinitionIds = new List<FailureDefinitionId>
    {
        BuiltInFailures.StairRampFailures.BadRailingsError,
        BuiltInFailures.SketchFailures.VarSketchInElementFailure,
        BuiltInFailures.StairRampFailures.CannotCreateRailGeom
    };
    /// <summary>
    /// Messages with this cutout definition trigger the linked element lookup.
    /// </summary>
    private readonly IList<FailureDefinitionId> _ifcllIds = new List<FailureDefinitionId>
    {
        BuiltInFailures.CreationFailures.CannotCreateCutoutError
    };
    /// <summary>
    /// Refreshed from the accessor on every pass and used by the id lookups below.
    /// </summary>
    private Document _doc;

    /// <summary>
    /// One path, as a list of curves, per distinct failing railing.
    /// </summary>
    private IList<IList<Curve>> _fixedCurves;
    private IList<ElementId> _fixedRailingIds;
    public CurbFailureProcessor() { }

    public void Set(Transaction trans)
    {
        // Clearing first keeps a result from an earlier transaction from being returned for this
        // one.
        Reset();
        var opt = trans.GetFailureHandlingOptions();
        opt.SetFailuresPreprocessor((IFailuresPreprocessor) this);
        trans.SetFailureHandlingOptions(opt);
    }

    private void Reset()
    {
        _fixedCurves = new List<IList<Curve>>();
        _fixedRailingIds = new List<ElementId>();
    }

    /// <summary>
    /// If Set was called and no matching failure occurred, both lists are empty.
    /// </summary>
    public CurbFailureResult GetResult()
    => new CurbFailureResult(_fixedRailingIds, _fixedCurves);

    /// <summary>
    /// Both checks look only at error-severity messages, so warnings never start processing. When
    /// nothing matches, Continue leaves failure handling unchanged. Otherwise the matched errors
    /// are resolved and ProceedWithCommit is returned.
    /// </summary>
    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        _doc = failuresAccessor.GetDocument();
        var isSketchWarn = GetIfcllFailureMessages(failuresAccessor).Any();
        var isErrors = GetErrorFailureMessages(failuresAccessor).Any();

        if (!isErrors && !isSketchWarn)
            return FailureProcessingResult.Continue;

        // Railing errors are handled before cutout errors when both are present.
        DoProcessing(isSketchWarn, isErrors, failuresAccessor);

        return FailureProcessingResult.ProceedWithCommit;
    }

    private void DeleteWarnMessages(FailuresAccessor failuresAccessor)
    => failuresAccessor.DeleteAllWarnings();

    private void DoProcessing(bool isSketchWarn, bool isErrors, FailuresAccessor failuresAccessor)
    {
        if (isErrors)
        {
            FixRailingsWithTessellationError(failuresAccessor);
        }

        if (isSketchWarn)
        {
            FixSketchFailures(failuresAccessor);
        }
    }

    private void FixRailingsWithTessellationError(FailuresAccessor failuresAccessor)
    {
        // Paths are read first, then the same messages are resolved with their current
        // resolutions.
        var toFix = GetErrorFailureMessages(failuresAccessor);
        _fixedCurves = RestoredCurvesFromFailures(toFix);
        failuresAccessor.ResolveFailures(toFix);
    }

    private IList<ElementId> RestoredDirShapesFromFailures(IList<IList<Curve>> curves)
    => curves.Select(InterfaceManager.CreateDirShape).ToList();

    private IList<FailureMessageAccessor> GetErrorFailureMessages(FailuresAccessor failuresAccessor)
    => failuresAccessor.GetFailureMessages(FailureSeverity.Error).Where(IsTarget).ToList();

    private IList<IList<Curve>> RestoredCurvesFromFailures(IList<FailureMessageAccessor> failures)
    {
        var railingId = GetFailedRailingIds(failures);
        var curves = GetCurvesFromRailMessages(railingId);

        return curves;
    }

    /// <summary>
    /// Several messages can name the same railing, and Distinct keeps one entry per id.
    /// </summary>
    private IList<ElementId> GetFailedRailingIds(IList<FailureMessageAccessor> failures)
    => failures.SelectMany(x => x.GetFailingElementIds()).Distinct().ToList();

    /// <summary>
    /// Failing elements that are not railings drop out, and so do ids that return null. For
    /// example, ids [railing A, wall B] yield a single curve list, A's path.
    /// </summary>
    private IList<IList<Curve>> GetCurvesFromRailMessages(IList<ElementId> ids)
    => ids.Select(_doc.GetElement).Where(x => x is Railing).Cast<Railing>().Select(x => x.GetPath())
        .ToList();

    private void FixSketchFailures(FailuresAccessor failuresAccessor)
    {
        var failures = GetIfcllFailureMessages(failuresAccessor);
        var affectedElements = GetAffectedElements(failures);
        _fixedRailingIds = GetFixedIds(affectedElements);

        failuresAccessor.ResolveFailures(failures);
    }

    private IList<FailureMessageAccessor> GetIfcllFailureMessages(FailuresAccessor failuresAccessor)
    => failuresAccessor.GetFailureMessages(FailureSeverity.Error).Where(IsFixable).ToList();

    /// <summary>
    /// Not deduplicated here, because GetFixedIds deduplicates the linked id strings instead.
    /// </summary>
    private IEnumerable<Element> GetAffectedElements(IList<FailureMessageAccessor> failures)
    => failures.SelectMany(x => x.GetFailingElementIds()).Select(_doc.GetElement);

    /// <summary>
    /// Each element maps to zero or more stored id strings. The strings are deduplicated and looked
    /// up in the document, and any string whose element no longer exists is dropped.
    /// </summary>
    private IList<ElementId> GetFixedIds(IEnumerable<Element> elements)
    => elements.SelectMany(RailingToOpeningIdentityStorageV2.GetLinkedElementsId)
        .Distinct().Select(GetElement).Where(x => x != null).Select(x => x.Id).ToList();

    private bool IsTarget(FailureMessageAccessor message)
    => _failureDefinitionIds.Any(f => f == message.GetFailureDefinitionId());

    private bool IsFixable(FailureMessageAccessor message)
    => _ifcllIds.Any(f => f == message.GetFailureDefinitionId());

    private Element GetElement(string id)
    => _doc.GetElement(id);
}
