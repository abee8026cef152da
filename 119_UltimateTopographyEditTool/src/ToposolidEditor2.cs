/*
 * Applies a builder's trimmed point set to a toposolid's shape. The entry method combines the
 * trimmed points with the element's current points through the path builder and evaluates the
 * combined set on the element. Combined points missing from that result become the points to add.
 * It first tries a single transaction group that adds those points, sets Z values, applies face
 * elevations, adds path points and re-elevates removed points. The group is kept only if the
 * failure context reports no slab shape editor failure. If that attempt returns false, a
 * sequential fallback repeats the steps through the slab editor, committing point creation in its
 * own transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToposolidEditor2 : ISketchAttacher
{
    private readonly IPointPathBuilder _pointPathBuilder;
    private readonly IFaceCalculator _faceCalculator;
    private readonly FailureContext _failureContext;
    private readonly IRTreeXYZComparer _rTreeXYZComparer;
    private readonly IToposolidComparer _toposolidComparer;
    private readonly IPointSetter _pointSetter;
    private readonly IPointFactory _pointFactory;
    /// <summary>
    /// Assigned at the start of every entry call; CreatePointsWithZValues, RefreshPts and
    /// UpdatePointElevations read it, so they depend on that call having run.
    /// </summary>
    private Document _doc;

    public ToposolidEditor2(
        IPointPathBuilder pointPathBuilder,
        IFaceCalculator faceCalculator,
        FailureContext failureContext,
        IRTreeXYZComparer rTreeXYZComparer,
        IToposolidComparer toposolidComparer,
        IPointSetter pointSetter,
        IPointFactory pointFactory)
    {
        _pointPathBuilder = pointPathBuilder;
        _faceCalculator = faceCalculator;
        _failureContext = failureContext;
        _rTreeXYZComparer = rTreeXYZComparer;
        _toposolidComparer = toposolidComparer;
        _pointSetter = pointSetter;
        _pointFactory = pointFactory;
    }

    public void __na6f03c7362caea8240072f55(ITopographyElement element, TopographyBuilder builder)
    {
        InitialiseDocument(element);
        var trimmedPts = builder.GetTrimmedPoints();
        var currentPts = GetCurrentPoints(element);
        var combinedPts = CombinePoints(trimmedPts, currentPts);
        var evaluatedPts = EvaluatePoints(element, combinedPts);
        // Combined points absent from the evaluated list are the candidates added as new points.
        var added = combinedPts.Except(evaluatedPts).ToList();

        // The sequential path runs only when the rollback attempt returned false, either because
        // adding points failed or because a failure was reported.
        if (!ExecuteTransactionsWithRollback(element, builder, added, evaluatedPts, trimmedPts, currentPts))
            ExecuteTransactionsSequent(element, builder, added, evaluatedPts, trimmedPts, currentPts);
    }

    private void ExecuteTransactionsSequent(ITopographyElement element, TopographyBuilder builder,
        List<XYZ> added,
        IList<XYZ> evaluatedPts,
        IList<XYZ> trimmedPts,
        IList<XYZ> currentPts)
    {
        (element as ToposolidSlabEditor).cms(added);
        // Here point creation is committed in a transaction of its own before the elevation steps
        // run.
        CreatePointsInTransaction(element, trimmedPts);
        UpdatePointElevations(evaluatedPts, builder, element, true);
        var pathPts = GetPathPoints(trimmedPts, currentPts);
        (element as ToposolidSlabEditor).cms(pathPts);
        var removedPts = GetRemovedPoints(trimmedPts, currentPts, pathPts);
        RefreshPts(removedPts, element, true);
    }

    /// <summary>
    /// Dispose in finally ends the transaction even if an exception occurs before Commit, which
    /// discards the uncommitted changes.
    /// </summary>
    private void CreatePointsInTransaction(ITopographyElement element, IList<XYZ> points)
    {
        var transaction = new Transaction(element.Document);
        try
        {
            transaction.Start(StringResolver.Lookup2(-1193620080));
            CreatePointsWithZValues(element, points);
            transaction.Commit();
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private bool ExecuteTransactionsWithRollback(ITopographyElement element,
        TopographyBuilder builder, List<XYZ> added, IList<XYZ> evaluatedPts, IList<XYZ> trimmedPts,
        IList<XYZ> currentPts)
    {
        var transactionGroup = new TransactionGroup(element.Document);
        try
        {
            transactionGroup.Start(StringResolver.Lookup2(-1193620360));

            // Returning here leaves the group started but neither assimilated nor rolled back;
            // disposing it in finally discards it.
            if (!TryAddPoints(element, added)) return false;

            var transaction = new Transaction(element.Document);
            try
            {
                // The transaction is handed to the failure context before it starts; the failure
                // flag read after commit comes from that same context.
                Set(transaction);
                transaction.Start(StringResolver.Lookup2(-1193620360));
                CreatePointsWithZValues(element, trimmedPts);
                UpdatePointElevations(evaluatedPts, builder, element, false);
                var pathPts = GetPathPoints(trimmedPts, currentPts);
                element.AddPoints(pathPts);
                var removedPts = GetRemovedPoints(trimmedPts, currentPts, pathPts);
                RefreshPts(removedPts, element, false);
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }

            // Assimilate merges the group into one undo step, while RollBack discards everything,
            // including the points TryAddPoints added.
            var operationSucceeded = !((TransactionSetter)_failureContext).IsSlabShapeEditorFailed;
            if (operationSucceeded)
                transactionGroup.Assimilate();
            else
                transactionGroup.RollBack();

            return operationSucceeded;
        }
        finally
        {
            transactionGroup.Dispose();
        }
    }

    private void CreatePointsWithZValues(ITopographyElement element, IList<XYZ> points)
    {
        var toposolid = _doc.GetElement(element.Id) as Toposolid;
        _pointSetter.__n80988fdd518562d3b31ccedd(toposolid, points);
    }

    private void RefreshPts(IList<XYZ> localPts, ITopographyElement element, bool spotMethod)
    {
        var globalPts = element.__nf1bd3fa1826a3db08af790bc();
        // The element's current points are loaded into the comparer, made distinct within the
        // tolerance, so each removed point can be matched to its nearest current point.
        _rTreeXYZComparer.InitialiseAndDistinct(globalPts, 0.0032808398950131233, true);

        var nPts = new List<IProfilePoint>();
        var depressions = new List<double>();
        foreach (var localPt in localPts)
        {
            var globalPt = _rTreeXYZComparer.Nearest(localPt, 0.0032808398950131233);
            // A removed point is skipped when no neighbour is found or its neighbour lies closer
            // than the tolerance; for example, a neighbour 0.002 away is skipped. Otherwise the
            // neighbour receives the removed point's Z.
            if (globalPt == null || globalPt.DistanceTo(localPt) < 0.0032808398950131233)
                continue;

            nPts.Add(_pointFactory.__n32ea88cbd6c4ceeaccfa5890(_doc, globalPt, false));
            depressions.Add(localPt.Z);
        }

        // With spotMethod the slab editor receives plain points; otherwise the element receives
        // profile points. Either way the depressions stay in matching order.
        if (spotMethod)
        {
            (element as ToposolidSlabEditor).cmj(nPts.Select(p => p.Point).ToList(), depressions);
            return;
        }

        element.SetPointElevations(nPts, depressions);
    }

    private void UpdatePointElevations(IList<XYZ> points, TopographyBuilder builder, ITopographyElement element,
        bool spotMethod)
    {
        if (!points.Any())
            return;

        // Elevations pair with points by index; points past the end of the result or with no value
        // are dropped. For example, points A, B, C with elevations [1.0, null] keep only A at 1.0.
        var elevations = _faceCalculator.CheckFaces(points, builder.GetFaces());
        var indexedPts = points
            .Select((point, index) => (point, index))
            .Where(t => t.index < elevations.Count)
            .Where(t => elevations[t.index].HasValue)
            .ToList();
        if (CollectionHelper.IsNullOrEmpty(indexedPts))
            return;

        var profilePts = indexedPts
            .Select(t => t.point)
            .Select(p => _pointFactory.__n32ea88cbd6c4ceeaccfa5890(_doc, p, false))
            .ToList();
        var pointElevations = indexedPts.Select(t => elevations[t.index].Value).ToList();

        if (spotMethod)
        {
            (element as ToposolidSlabEditor).SetPointElevations(profilePts, pointElevations);
            return;
        }

        element.SetPointElevations(profilePts, pointElevations);
    }

    private IList<XYZ> GetRemovedPoints(IList<XYZ> trimmedPts, IList<XYZ> currentPts, IList<XYZ> pathPts)
    {
        // Built from current toward trimmed with a 1e-05 tolerance and without the flag; removing
        // the path points leaves the points to re-elevate.
        return _pointPathBuilder.BuildPath(currentPts, trimmedPts, false, 1e-05).Except(pathPts).ToList();
    }

    private void InitialiseDocument(ITopographyElement element)
    {
        _doc = element.Document;
    }

    private IList<XYZ> GetCurrentPoints(ITopographyElement element)
    {
        return element.__nf1bd3fa1826a3db08af790bc();
    }

    private IList<XYZ> CombinePoints(IList<XYZ> trimmedPts, IList<XYZ> currentPts)
    {
        // The argument order and tolerance differ from GetPathPoints: trimmed points come first
        // here, with tolerance 0.002.
        return _pointPathBuilder.BuildPath(trimmedPts, currentPts, true, 0.002);
    }

    private IList<XYZ> EvaluatePoints(ITopographyElement element, IList<XYZ> points)
    {
        return element.Evaluate(points);
    }

    private bool TryAddPoints(ITopographyElement element, IList<XYZ> points)
    {
        // An empty list counts as success, so the rollback attempt goes on with its transaction.
        if (!points.Any())
            return true;

        return element.AddPoints(points);
    }

    private IList<XYZ> GetPathPoints(IList<XYZ> trimmedPts, IList<XYZ> currentPts)
    {
        return _pointPathBuilder.BuildPath(currentPts, trimmedPts, true, 0.0032808398950131233);
    }

    private void Set(Transaction transaction)
    {
        ((TransactionSetter)_failureContext).Set(transaction);
    }
}
