/*
 * Keeps one HighlightedSet per host element and builds it on the first pick of that element. The
 * three public selection modes (whole edge, span between two points, whole loop) each find the
 * set, then the loop nearest the picked point, then toggle its highlighting. When a host's set is
 * invalid, ErrorProcessing posts a message. For a floor or roof with project-to-side, it first
 * commits a conform-to-curve change and then runs the same selection mode again. GetCurbCurves and
 * ReHighlightAll work across every cached set, and Reset discards them all.
 */
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using PasteCurb.Common.Filters;
using PasteCurb.Entities.ConformToCurveSetterNS;
using PasteCurb.Entities.MessagesNS.ChangeToConformErrorNS;
using PasteCurb.Entities.MessagesNS.TooDifficultGeometryHostMessageNS;
using PasteCurb.Entities.TransactionManagerNS;

namespace PasteCurb.Entities.SelectionManagerNS;

public class SelectionManager : ISelectionManager
{
    private readonly ITooDifficultGeometryHostMessage _tooDifficultGeometryHostMessage;
    private readonly IChangeToConformError _changeToConformError;
    private readonly ITransactionManager _transactionManager;
    private readonly IConformToCurveSetter _conformToCurveSetter;
    /// <summary>
    /// Keyed by host element id and holds only valid sets, so an invalid host gets a new set built
    /// on each pick. Reset replaces the whole dictionary.
    /// </summary>
    private Dictionary<ElementId, HighlightedSet> _setsDict;


    public SelectionManager(
        ITooDifficultGeometryHostMessage tooDifficultGeometryHostMessage,
        IChangeToConformError changeToConformError,
        ITransactionManager transactionManager,
        IConformToCurveSetter conformToCurveSetter)
    {
        _tooDifficultGeometryHostMessage = tooDifficultGeometryHostMessage;
        _changeToConformError = changeToConformError;
        _transactionManager = transactionManager;
        _conformToCurveSetter = conformToCurveSetter;
        _setsDict = new Dictionary<ElementId, HighlightedSet>();
    }

    /// <summary>
    /// True when at least one cached set reports a highlighted part.
    /// </summary>
    public bool IsAnyHighlighted => _setsDict.Any(kvp => kvp.Value.IsAnyHighlighted);

    public HighlightedSet GetHighlightedSet(Document doc, Reference reference)
    {
        // A cached set is returned first; otherwise a new one is built from the referenced
        // element.
        return TryGetHighlightedSetFromDict(reference) ??
               CreateNewHighlightedSetAndAdd(doc, reference);
    }

    private HighlightedSet TryGetHighlightedSetFromDict(Reference reference)
    {
        if (!_setsDict.ContainsKey(reference.ElementId))
        {
            return null;
        }

        return _setsDict[reference.ElementId];
    }

    private HighlightedSet CreateNewHighlightedSetAndAdd(Document doc, Reference reference)
    {
        // An invalid set is returned without being cached. A later pick on the same element, such
        // as the retry after ErrorFixing converts it, therefore builds a fresh set.
        HighlightedSet highlightedSet = new HighlightedSet(doc.GetElement(reference));
        if (highlightedSet.IsValid)
        {
            _setsDict.Add(reference.ElementId, highlightedSet);
        }

        return highlightedSet;
    }

    public void WholeEdgeSelection(Document doc, Reference reference)
    {
        HighlightedSet highlightedSet = GetHighlightedSet(doc, reference);
        // An invalid set means the host geometry cannot be used here. ErrorProcessing may change
        // the host and call this method again with the same reference.
        if (!highlightedSet.IsValid)
        {
            ErrorProcessing(reference, null, doc, Option.Edge);
            return;
        }

        // A null loop means nothing near the picked point can be selected, so the pick is ignored.
        var loop = highlightedSet.GetNearestLoop(reference.GlobalPoint);
        if (loop == null)
        {
            return;
        }

        var part = loop.GetNearestPart(reference.GlobalPoint);
        // Toggle: picking a part that is already fully highlighted clears it, and otherwise
        // highlights it.
        if (part.IsFullyHighlighted)
        {
            part.Unhighlight();
            return;
        }

        part.Highlight();
    }

    private void ErrorProcessing(Reference reference, Reference secondReference, Document doc, Option option)
    {
        var element = doc.GetElement(reference);
        // Only floors or roofs with project-to-side take the conform path. Every other host only
        // gets the not-applicable message.
        if (ElementIsFloorOrRoofWithPTS(element))
        {
            // If the conform transaction does not end as Committed, nothing is changed and the
            // selection is not retried.
            if (!IsDifficultGeometryHost(doc))
            {
                return;
            }

            ErrorFixing(reference, secondReference, doc, option);
        }
        else
        {
            TryNotApplicableHost(doc);
        }
    }

    private void TryNotApplicableHost(Document doc)
    {
        var transaction = new Transaction(doc);
        try
        {
            transaction.Start(StringResolver.Resolve(290501520));
            _transactionManager.AvailableWarningsAsModeless(transaction);
            _tooDifficultGeometryHostMessage.Post(doc, []);
            transaction.Commit();
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private bool IsDifficultGeometryHost(Document doc)
    {
        var transaction = new Transaction(doc);
        try
        {
            transaction.Start(StringResolver.Resolve(290501520));
            _changeToConformError.Post(doc, []);
            transaction.Commit();
            // The status is read after Commit, so this returns true only for Committed. Any other
            // final status returns false.
            var isSuccessful = transaction.GetStatus();
#pragma warning disable CS0252
            var b = isSuccessful.Equals(TransactionStatus.Committed);
#pragma warning restore CS0252
            return b;
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private void ErrorFixing(Reference reference, Reference secondReference, Document doc, Option option)
    {
        // The conform change is committed in its own transaction before the retry, so the retried
        // selection builds its set from the changed element.
        SetAsConformElem(reference, doc);
        switch (option)
        {
            case Option.Edge:
                WholeEdgeSelection(doc, reference);
                break;
            case Option.TwoPoints:
                PartEdgeSelection(doc, reference, secondReference);
                break;
            case Option.Loop:
                LoopSelection(doc, reference);
                break;
            default:
                // Only the Edge, TwoPoints and Loop options have a retry path.
                throw new ArgumentOutOfRangeException(nameof(option), option, null);
        }
    }

    private void SetAsConformElem(Reference reference, Document doc)
    {
        var transaction = new Transaction(doc);
        try
        {
            transaction.Start(StringResolver.Resolve(290501512));

            var element = doc.GetElement(reference);
            _conformToCurveSetter.Set(element);

            transaction.Commit();
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private bool ElementIsFloorOrRoofWithPTS(Element element)
    {
        return FiltersFactory.IsFloorOrRoofWithProjectToSide(element);
    }

    public void PartEdgeSelection(Document doc, Reference firstReference, Reference secondReference)
    {
        var loop = TryGetHighlightedLoop(doc, firstReference, secondReference);
        if (loop == null)
        {
            return;
        }

        loop.Highlight(firstReference.GlobalPoint, secondReference.GlobalPoint);
    }

    private HighlightedLoop TryGetHighlightedLoop(Document doc, Reference firstReference, Reference secondReference)
    {
        // Both picks must hit the same element; otherwise nothing is highlighted.
        if (!firstReference.ElementId.Equals(secondReference.ElementId))
        {
            return null;
        }

        var firstSet = GetHighlightedSet(doc, firstReference);
        if (!firstSet.IsValid)
        {
            ErrorProcessing(firstReference, secondReference, doc, Option.TwoPoints);
            return null;
        }

        var firstLoop = firstSet.GetNearestLoop(firstReference.GlobalPoint);
        var secondLoop = firstSet.GetNearestLoop(secondReference.GlobalPoint);
        // Both points must resolve to the same loop instance within the set. If they resolve to
        // different loops, null is returned and no span is highlighted.
        var loop = ReferenceEquals(firstLoop, secondLoop) ? firstLoop : null;
        return loop;
    }

    public void LoopSelection(Document doc, Reference reference)
    {
        var firstSet = GetHighlightedSet(doc, reference);
        if (!firstSet.IsValid)
        {
            ErrorProcessing(reference, null, doc, Option.Loop);
            return;
        }

        var loop = firstSet.GetNearestLoop(reference.GlobalPoint);
        // Toggle for the whole loop: a fully highlighted loop is cleared, and any other loop is
        // fully highlighted.
        if (loop.IsFullyHighlighted)
        {
            loop.Unhighlight();
        }
        else
        {
            loop.FullHighlight();
        }
    }

    public void ReHighlightAll()
    {
        // Gathers highlighted curves from every cached set, then calls ReHighlight on each of
        // them.
        IList<HighlightedCurve> curves = GetHighlightedCurves();
        ReHighlightAllCurves(curves);
    }

    public IList<CurbCurve> GetCurbCurves()
    {
        // Flattens the curb curves of every highlighted curve, across all elements, into one list.
        return GetHighlightedCurves()
            .SelectMany(c => c.GetCurbCurves())
            .ToList();
    }

    /// <summary>
    /// Drops the old sets by replacing the dictionary; it does not unhighlight them first.
    /// </summary>
    public void Reset() => _setsDict = new Dictionary<ElementId, HighlightedSet>();

    private IList<HighlightedCurve> GetHighlightedCurves()
    {
        return _setsDict
            .Select(kvp => kvp.Value)
            .SelectMany(s => s.GetHighlightedCurvesWithParts())
            .ToList();
    }

    private void ReHighlightAllCurves(IList<HighlightedCurve> curves)
    {
        foreach (var curve in curves)
        {
            curve.ReHighlight();
        }
    }
}
