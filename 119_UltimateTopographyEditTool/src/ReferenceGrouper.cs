/*
 * Builds candidate groups of references to connected elements, starting from a picked reference
 * that may point into a linked model. It walks chains of connected, filter-passing elements
 * outward from the host's first end, and separately from its second end, with each walk capped by
 * its own one-second stopwatch. The chains from the two walks are then paired into combined
 * groups. References into a link are walked inside the link document and converted back to
 * host-side link references at the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ReferenceGrouper : IReferenceGroup
{
    private readonly IToolContext _toolContext;
    private readonly ISelectionFilterFactory _selectionFilterFactory;
    private readonly IReferenceComparer _refComparer;
    private Document _doc;

    public ReferenceGrouper(IToolContext toolContext, ISelectionFilterFactory selectionFilterFactory, IReferenceComparer refComparer)
    {
        _toolContext = toolContext;
        _selectionFilterFactory = selectionFilterFactory;
        _refComparer = refComparer;
    }

    public IList<List<Reference>> PossiblePointRefs(Reference hostRef)
    {
        _doc = _toolContext.Document;
        List<List<Reference>> validRefLists = new List<List<Reference>>();
        Reference firstEndCompatibleRef = GetValidRef(hostRef);
        validRefLists.Add(new List<Reference> { firstEndCompatibleRef });

        LocationCurve locationCurve = GetLocationCurve(hostRef);
        if (locationCurve is null)
        {
            // If the host has no location curve, only the group holding the host itself is
            // returned.
            return validRefLists;
        }

        Stopwatch stopwatch = Stopwatch.StartNew();
        // Passing validRefLists.First() makes the host-only list index 0 of the results, and
        // finished chains are appended after it.
        AddPossibleRefsInSearchScope(locationCurve, validRefLists.First(), validRefLists,
            new List<Reference>(), EndSelection.FirstEnd, stopwatch);
        stopwatch.Stop();
        List<List<Reference>> firstEndRefLists = validRefLists.ToList();

        // The second walk starts from a fresh list so the two ends' chains stay apart for pairing.
        validRefLists = new List<List<Reference>> {new List<Reference> {firstEndCompatibleRef}};
        stopwatch = Stopwatch.StartNew();
        AddPossibleRefsInSearchScope(locationCurve, validRefLists.First(), validRefLists,
            new List<Reference>(), EndSelection.SecondEnd, stopwatch);
        stopwatch.Stop();
        List<List<Reference>> secondEndRefLists = validRefLists.ToList();

        IList<List<Reference>> searchScopeDoubles = CombineRefListsInSearchScope(firstEndRefLists, secondEndRefLists);
        return CombineRefListsInSearchScope(hostRef, searchScopeDoubles);
    }

    Reference GetValidRef(Reference r)
    {
        // A reference with no linked element id is used as is; otherwise it is converted to a
        // reference inside the link document.
        return IsValidhostRef(r) ? r : r.CreateReferenceInLink();
    }

    IList<List<Reference>> CombineRefListsInSearchScope(Reference r, IList<List<Reference>> refLists)
    {
        if (IsValidhostRef(r))
            return refLists;

        RevitLinkInstance revitLink = _doc.GetElement(r) as RevitLinkInstance;
        if (revitLink is null)
            return refLists;

        // Each reference found in the link is converted back into a host-document reference
        // through the link instance.
        return refLists.Select(refs => refs.Select(linkedRef => linkedRef.CreateLinkReference(revitLink)).ToList()).ToList();
    }

    bool IsValidhostRef(Reference r)
    {
        return r.LinkedElementId.Equals(ElementId.InvalidElementId);
    }

    LocationCurve GetLocationCurve(Reference r)
    {
        Element element = _doc.GetElement(r);
        RevitLinkInstance revitLink = element as RevitLinkInstance;
        if (revitLink is null)
        {
            return element.Location as LocationCurve;
        }

        Element linkedElement = revitLink.GetLinkDocument().GetElement(r.LinkedElementId);
        return linkedElement.Location as LocationCurve;
    }

    IList<List<Reference>> CombineRefListsInSearchScope(List<List<Reference>> firstEndRefLists,
        List<List<Reference>> secondEndRefLists)
    {
        List<List<Reference>> referenceLists = new List<List<Reference>>();
        int firstEndIndex = 0;
        int secondEndIndex = 0;
        // Pairing runs for as many rounds as the longer list has entries. Index 0, the host-only
        // entry, is used once, and each index then cycles through 1..Count-1, wrapping back to 1.
        // For example, first [H],[H,A],[H,B] with second [H],[H,C] gives [H], [H,A,C], [H,B,C].
        for (int i = 0; i < Math.Max(firstEndRefLists.Count, secondEndRefLists.Count); i++)
        {
            List<Reference> refList =
                firstEndRefLists[firstEndIndex].Concat(secondEndRefLists[secondEndIndex])
                    .Distinct(new ReferenceEqualityComparer()).ToList();
            referenceLists.Add(refList);

            firstEndIndex = firstEndIndex == firstEndRefLists.Count - 1 ? 0 : firstEndIndex + 1;
            // A list with a single entry keeps its index at 0.
            if (firstEndIndex == 0 && firstEndRefLists.Count > 1)
                firstEndIndex = 1;
            secondEndIndex = secondEndIndex == secondEndRefLists.Count - 1
                ? 0
                : secondEndIndex + 1;
            if (secondEndIndex == 0 && secondEndRefLists.Count > 1)
                secondEndIndex = 1;
        }

        // When either side has more than two lists, one extra group joins every reference found;
        // the example above adds [H,A,B,C].
        if (firstEndRefLists.Count > 2 || secondEndRefLists.Count > 2)
        {
            referenceLists.Add(firstEndRefLists.SelectMany(x => x)
                .Concat(secondEndRefLists.SelectMany(x => x)).Distinct(new ReferenceEqualityComparer()).ToList());
        }

        return referenceLists;
    }

    /// <summary>
    /// Recursive walk along connected curves. A chain is recorded as it stands once it has an
    /// empty set of neighbours or the one-second budget is spent.
    /// </summary>
    void AddPossibleRefsInSearchScope(LocationCurve hostLocationCurve, List<Reference> hostRefsInSearchScope,
        List<List<Reference>> validRefLists, List<Reference> refsInSearchScope, EndSelection indexesToProcess, Stopwatch stopwatch)
    {
        List<Element> intersectingElements = GetEndIndexes(indexesToProcess)
            .SelectMany(index => FindElementsAtEnd(hostLocationCurve, index))
            .Where(_selectionFilterFactory.GetFilter().PassesFilter)
            .Where(e => IsNotInSkippedRefs(e, refsInSearchScope))
            .Where(e => IsNotInHostRefs(e, hostRefsInSearchScope))
            .Where(IsConnectableElement)
            .ToList();
        // One stopwatch serves the whole recursion for an end, so once 1000 ms pass, every pending
        // branch records its chain as it stands.
        if (CollectionHelper.IsNullOrEmpty(intersectingElements) || stopwatch.ElapsedMilliseconds > 1000)
        {
            validRefLists.Add(hostRefsInSearchScope);
            return;
        }

        // Every element found at this level becomes the skip list for each child, which keeps a
        // branch from stepping into a sibling's element.
        List<Reference> refsToSkip = intersectingElements.Select(x => new Reference(x)).ToList();
        foreach (Element element in intersectingElements)
        {
            LocationCurve locationCurve = element.Location as LocationCurve;
            List<Reference> newRefsInSearchScope =
                hostRefsInSearchScope.Append(new Reference(element)).ToList();
            // Children search both of their ends, because which end touches the previous element
            // isn't tracked.
            AddPossibleRefsInSearchScope(locationCurve, newRefsInSearchScope, validRefLists, refsToSkip,
                EndSelection.BothEnds, stopwatch);
        }
    }

    IEnumerable<int> GetEndIndexes(EndSelection indexesToProcess)
    {
        // Index 0 is a Revit curve's start and index 1 its end.
        switch (indexesToProcess)
        {
            case EndSelection.FirstEnd:
                return Enumerable.Range(0, 1);
            case EndSelection.SecondEnd:
                return Enumerable.Range(1, 1);
            case EndSelection.BothEnds:
                return Enumerable.Range(0, 2);
            default:
                throw new ArgumentOutOfRangeException(nameof(indexesToProcess), indexesToProcess, null);
        }
    }
}
