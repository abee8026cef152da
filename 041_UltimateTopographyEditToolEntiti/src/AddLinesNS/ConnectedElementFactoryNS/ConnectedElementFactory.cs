/*
 * Starting from one picked curve element, which may sit inside a Revit link, this code walks the
 * joins of its location curve to build chains of connected curve elements and returns them as
 * lists of references. Create stores the current document in _doc, which the private helpers read,
 * so they only work after Create has set it. The search runs twice, once off each end of the
 * starting curve, and each run is a depth-first recursion timed by its own stopwatch. MergeResults
 * then pairs up the two runs' path lists, and for linked input the references are turned back into
 * ones valid in the host document.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.Compareres;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoryNS;

internal class ConnectedElementFactory : IConnectedElementFactory
{
    private readonly ICurrentState _currentState;
    private readonly IFiltersFactory _filtersFactory;
    private readonly IReferenceComparer _referenceComparer;
    /// <summary>
    /// Overwritten on every Create call from the current state.
    /// </summary>
    private Document _doc;

    public ConnectedElementFactory(ICurrentState currentState, IFiltersFactory filtersFactory, IReferenceComparer referenceComparer)
    {
        _currentState = currentState;
        _referenceComparer = referenceComparer;
        _filtersFactory = filtersFactory;
    }

    public IList<List<Reference>> Create(Reference reference)
    {
        var result = new List<List<Reference>>();
        _doc = _currentState.Document;
        var firstReference = GetFirstReference(reference);
        // result[0] is the seed list, which is also passed in as the starting set; each finished
        // path is appended after it.
        result.Add([firstReference]);
        var locationCurve = GetLocationCurve(reference);
        if (locationCurve is null)
        {
            return result;
        }
        var watch = Stopwatch.StartNew();
        CollectConnectedElements(locationCurve, result.First(), result, [], CollectType.FirstEnd, watch);
        watch.Stop();
        var list = result.ToList();
        // The first run's paths are kept in list, and the second run starts again from the same
        // single-reference seed.
        result = [[firstReference]];
        watch = Stopwatch.StartNew();
        CollectConnectedElements(locationCurve, result.First(), result, [], CollectType.SecondEnd, watch);
        watch.Stop();
        var list1 = result.ToList();
        var mergeResult = MergeResults(list, list1);
        return ConvertToCurrentDoc(reference, mergeResult);
    }

    private Reference GetFirstReference(Reference reference)
    {
        // For linked input, CreateReferenceInLink yields a reference inside the link document, so
        // it compares consistently with the references built from linked elements during the
        // search.
        return (IsFromCurrentDocument(reference) ? reference : reference.CreateReferenceInLink());
    }
    
    private IList<List<Reference>> ConvertToCurrentDoc(Reference reference, IList<List<Reference>> mergeResults)
    {
        if (!IsFromCurrentDocument(reference))
        {
            if (_doc.GetElement(reference) is RevitLinkInstance revitLinkInstance)
            {
                // Null entries are dropped before each reference is mapped through the link
                // instance.
                return mergeResults.Select(s => s.Where(x => x != null).Select(x => x.CreateLinkReference(revitLinkInstance)).ToList()).ToList();
            }
        }
        return mergeResults;
    }

    private bool IsFromCurrentDocument(Reference reference) =>
        reference.LinkedElementId.Equals(ElementId.InvalidElementId);

    private LocationCurve? GetLocationCurve(Reference reference)
    {
        var element = _doc.GetElement(reference);
        if (element is RevitLinkInstance revitLinkInstance)
        {
            // A link reference resolves to the RevitLinkInstance in the host, so the curve is read
            // from the linked element instead.
            return revitLinkInstance.GetLinkDocument().GetElement(reference.LinkedElementId)
                .Location is LocationCurve locationCurve
                ? locationCurve
                : null;
        }
        return element.Location is LocationCurve locationCurveElement
            ? locationCurveElement
            : null;
    }

    private IList<List<Reference>> MergeResults(List<List<Reference>> firstSet, List<List<Reference>> secondSet)
    {
        var mergeResult = new List<List<Reference>>();
        var firstSubSetIndex = 0;
        var secondSubSetIndex = 0;
        // Index 0 of each set is the shared seed, so it is used only on the first pass; after
        // that, wrapping skips back to 1. Example: first = [seed,a,b] and second = [seed,c] give
        // [seed], a∪c, b∪c.
        for (var index = 0; index < Math.Max(firstSet.Count, secondSet.Count); index++)
        {
            var collection = firstSet[firstSubSetIndex].Concat(secondSet[secondSubSetIndex]).Distinct(new ReferenceComparer()).ToList();
            mergeResult.Add(collection);
            firstSubSetIndex = firstSubSetIndex == firstSet.Count - 1 ? 0 : firstSubSetIndex + 1;
            if (firstSubSetIndex == 0 && firstSet.Count > 1)
            {
                firstSubSetIndex = 1;
            }
            
            secondSubSetIndex = secondSubSetIndex == secondSet.Count - 1 ? 0 : secondSubSetIndex + 1;
            if (secondSubSetIndex == 0 && secondSet.Count > 1)
            {
                secondSubSetIndex = 1;
            }
        }

        // With more than one path on either side, a final list is added that holds the union of
        // every reference found.
        if (firstSet.Count > 2 || secondSet.Count > 2)
        {
            mergeResult.Add(firstSet.SelectMany(x => x).Concat(secondSet.SelectMany(y => y)).Distinct(new ReferenceComparer()).ToList());
        }
        
        return mergeResult;
    }

    private void CollectConnectedElements(LocationCurve locationCurve, List<Reference> set, List<List<Reference>> result,
        List<Reference> forbiddenReferences, CollectType collectType, Stopwatch watch)
    {
        // Only end indices chosen by collectType are read. Candidates must pass the curve filter,
        // have a LocationCurve, and not already be in this path or among the siblings found at the
        // previous step.
        var connectedElements = GetEnumerable(collectType)
            .SelectMany(s => locationCurve.get_ElementsAtJoin(s).Cast<Element>())
            .Where(_filtersFactory.CurveElementFilter().PassesFilter)
            .Where(x => !set.Any(y => _referenceComparer.Compare(y, new Reference(x))))
            .Where(x => !forbiddenReferences.Any(y => _referenceComparer.Compare(y, new Reference(x))))
            .Where(x => x.Location is LocationCurve).ToList();
        // A dead end, or a run past the 5-second budget shared across the whole recursion, records
        // the current path as one result.
        if (!connectedElements.Any() || watch.ElapsedMilliseconds > 5_000)
        {
            result.Add(set);
            return;
        }

        // All siblings become forbidden for each child, so a branch cannot step sideways onto
        // another element joined at the same point.
        var includeElementReferences = connectedElements.Select(s => new Reference(s)).ToList();
        foreach (var element in connectedElements)
        {
            var locationCurveElement = element.Location as LocationCurve;
            var concat = set.Append(new Reference(element)).ToList();
            CollectConnectedElements(locationCurveElement, concat, result, includeElementReferences, CollectType.BothEnds, watch);
        }
    }

    private IEnumerable<int> GetEnumerable(CollectType collectType)
    {
        switch (collectType)
        {
            case CollectType.FirstEnd:
                // The values are join end indices for get_ElementsAtJoin: 0 is the first end, 1 is
                // the second, and BothEnds reads both.
                return Enumerable.Range(0, 1);
            case CollectType.SecondEnd:
                return Enumerable.Range(1, 1);
            case CollectType.BothEnds:
                return Enumerable.Range(0, 2);
            default:
                throw new ArgumentOutOfRangeException(nameof(collectType), collectType, null);
        }
    }
}
