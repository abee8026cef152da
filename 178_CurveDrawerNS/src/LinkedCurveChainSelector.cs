/*
 * Finds chains of elements that have location curves and are joined end to end, starting from one
 * picked reference. It searches outward from each end of the picked curve separately:
 * GetContinuousPaths recurses through neighbouring elements and collects every path into a list of
 * reference lists. CombineTwoPossibleKernels then merges the results of the two searches. If the
 * picked element is a link instance, FilterReferences keeps only references in that same link.
 * Each merged list is turned back into curves and ordered by GeomUtils.OrderCurves. The reference
 * comparer is bound to the document at the start and is used throughout for containment checks and
 * link lookups.
 */
using CurveDrawerNS.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using JetBrains.Annotations;
using CurveDrawerNS.Entities.PreviewCurveDrawerNS.DrawersNS.PreviewDrawerInstanceFactoryNS.Instances.ReferencePerviewDrawerNS.ReferenceComparerNS;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed partial class LinkedCurveChainSelector : ICurveChainReader
{
    /// <summary>
    /// Provides the subpath and sibling containment tests during the search, and the link instance
    /// of each reference during filtering.
    /// </summary>
    private readonly IReferenceComparer _referenceComparer;
    private readonly LogicalOrFilter _filter;

    [CanBeNull]
    [ItemNotNull]
    public IList<IList<Curve>> ReadChains(Document document, Reference reference, bool usePathLimits)
    {
        // Binds the comparer to this document before any containment or link lookup.
        _referenceComparer.SetDocument(document);
        var references = new List<List<Reference>>();
        var firstRef = CorrectLinkReference(reference);
        references.Add(new List<Reference> {firstRef});
        // The curve is read through the original reference; the converted one is only the seed of
        // the paths.
        var firstCurve = GetCurveOfReference(document, reference);
        if (firstCurve == null)
        {
            return new List<IList<Curve>>();
        }

        // Without path limits, the result is a single chain holding only the picked element's
        // curve.
        if (!usePathLimits)
        {
            return new List<IList<Curve>> {new List<Curve> {firstCurve.Curve}};
        }

        // One stopwatch is shared by a whole search, so the 1000 ms cap covers the entire
        // recursion from that end.
        var watch = Stopwatch.StartNew();
        GetContinuousPaths(firstCurve, references.First(), references, new List<Reference>(), ChainEnd.FirstEnd, watch);
        watch.Stop();
        
        var result1 = references.ToList();
        
        // The second search starts from a fresh seed list, so its paths do not mix with the first
        // search's results.
        references = new List<List<Reference>> {new List<Reference> {firstRef}};
        watch = Stopwatch.StartNew();
        GetContinuousPaths(firstCurve, references.First(), references, new List<Reference>(), ChainEnd.SecondEnd, watch);
        watch.Stop();

        var result2 = references.ToList();
        // Both result lists begin with the seed list, so the indexing inside the merge always has
        // an entry 0.
        var mix = CombineTwoPossibleKernels(document, result1, result2);
        // The picked reference is passed in, not the converted seed, because the link check needs
        // the element the user actually picked.
        var computed = FilterReferences(document, reference, mix);

        // Lists that yield no curves, for example after link filtering removed all their
        // references, are dropped.
        var curves = computed
            .Select(x => GetCurvesFromReferences(document, x))
            .Where(x => x.Count != 0)
            .ToList();
        
        return curves;
    }

    [ItemNotNull]
    [NotNull]
    private IList<Curve> GetCurvesFromReferences(Document document, [NotNull][ItemNotNull] List<Reference> list)
    {
        var curves = list
            .Select(x => GetCurveOfReference(document, x))
            .Select(x => x?.Curve)
            .Where(x => x != null)
            .ToList();
        
        // Only the first list yielded by GeomUtils.OrderCurves is kept.
        var firstOrDefault = GeomUtils.OrderCurves(curves).FirstOrDefault();
        return firstOrDefault;
    }

    [NotNull]
    private Reference CorrectLinkReference([NotNull] Reference reference)
    {
        // A reference whose LinkedElementId is invalid is kept as is; any other reference is
        // converted with CreateReferenceInLink.
        var correctReference = IsLinkReference(reference)
            ? reference
            : reference.CreateReferenceInLink();
        
        return correctReference;
    }

    [NotNull]
    [ItemNotNull]
    private IList<List<Reference>> FilterReferences(Document document, [NotNull] Reference reference, [NotNull][ItemNotNull] IList<List<Reference>> references)
    {
        // A reference whose LinkedElementId is invalid needs no link filtering.
        if (IsLinkReference(reference))
        {
            return references;
        }

        // Filtering applies only when the picked element is a link instance; any other element
        // leaves the lists untouched.
        var link = document.GetElement(reference) as RevitLinkInstance;
        if (link == null)
        {
            return references;
        }

        // Keeps, in each list, only the references whose link instance id equals the picked link's
        // id. References with no link instance are dropped, and lists may become empty.
        var result = references
            .Select(l => l
                .Where(r => _referenceComparer.GetLinkInstance(r)?.Id.Equals(link.Id) == true)
                .ToList())
            .ToList();

        return result;
    }

    private bool IsLinkReference([NotNull] Reference reference)
    {
        // True when the reference carries no linked element id.
        var result = reference.LinkedElementId.Equals(ElementId.InvalidElementId);
        return result;
    }

    [CanBeNull]
    private LocationCurve GetCurveOfReference(Document document, [NotNull] Reference reference)
    {
        var el = document.GetElement(reference);
        // An element that is not a link instance gives its own location curve, or null when its
        // location is not a curve.
        if (el is not RevitLinkInstance link)
        {
            return el.Location as LocationCurve;
        }

        // For a link instance, the curve comes from the element with LinkedElementId inside the
        // linked document.
        var linkedDocument = link.GetLinkDocument();
        var linkedElement = linkedDocument.GetElement(reference.LinkedElementId);
        
        return linkedElement.Location as LocationCurve;
    }

    [NotNull]
    private IList<List<Reference>> CombineTwoPossibleKernels(
        [NotNull] Document document,
        [NotNull] List<List<Reference>> lists1,
        [NotNull] List<List<Reference>> lists2)
    {
        // Index 0 of each input holds the seed list, so after wrapping around, an index jumps to 1
        // when more entries exist. Example: with 3 and 2 entries there are three passes. They
        // merge (0,0), then (1,1), then (2,1), and the single-path list is added after them.
        var distinctReferences = new List<List<Reference>>();
        var startIndex1 = 0;
        var startIndex2 = 0;
        var allRefCount = 0;
        
        // integration of both kernels
        while (allRefCount < Math.Max(lists1.Count, lists2.Count))
        {
            // Duplicates are removed with ReferenceDedupComparer, so a reference reached from both
            // ends appears once.
            var references = lists1[startIndex1].Concat(lists2[startIndex2]).Distinct(new ReferenceDedupComparer(document)).ToList();
            distinctReferences.Add(references);
            // The shorter list wraps around and reuses its entries while the longer one is still
            // being read.
            startIndex1 = (startIndex1 == lists1.Count - 1) ? 0 : startIndex1 + 1;
            if (startIndex1 == 0 && lists1.Count > 1)
            {
                startIndex1 = 1;
            }
            
            startIndex2 = (startIndex2 == lists2.Count - 1) ? 0 : startIndex2 + 1;
            if (startIndex2 == 0 && lists2.Count > 1)
            {
                startIndex2 = 1;
            }
            
            allRefCount++;
        }

        // single path
        if (lists1.Count > 2 || lists2.Count > 2)
        {
            // When either search found more than one path besides the seed, a further list joins
            // every reference from both searches, again without duplicates.
            distinctReferences.Add(lists1.SelectMany(l => l).Concat(lists2.SelectMany(l => l)).Distinct(new ReferenceDedupComparer(document)).ToList());
        }

        return distinctReferences;
    }

    private void GetContinuousPaths(
        [NotNull] LocationCurve firstCurve,
        [NotNull][ItemNotNull] List<Reference> subPath,
        [NotNull][ItemNotNull] List<List<Reference>> allCombos,
        [NotNull][ItemNotNull] List<Reference> referencesInLinkForCheck,
        ChainEnd kernelOption,
        [NotNull] Stopwatch watch)
    {
        // Candidates are the elements found at the ends chosen by kernelOption. Elements already
        // in this path, elements found at the previous level (the siblings), and elements whose
        // location is not a curve are left out.
        var elements = GetApplySolids(kernelOption)
            .SelectMany(index => FindIntersectedElements(index, firstCurve))
            .Where(x => !_referenceComparer.ContainsInSubPath(subPath, x))
            .Where(x => !_referenceComparer.ContainsInLinks(referencesInLinkForCheck, x))
            .Where(x => x.Location is LocationCurve)
            .ToList();

        // limit recursion to 1 second to avoid infinite recursion.
        if (!elements.Any() || watch.ElapsedMilliseconds > 1000)
        {
            // A path ends when nothing new is found or the shared time cap has run out. From then
            // on, every remaining call records its path at once. At the top level, subPath is the
            // seed list itself, so that same list is added a second time.
            allCombos.Add(subPath);
            return;
        }

        // The whole set found at this level is handed down, so a child never steps back to itself
        // or to one of its siblings.
        var referencesInLinksForCheck = elements.Select(x => new Reference(x)).ToList();
        
        // для каждого нового сценария запускаем метод с новым элементом
        foreach (var element in elements)
        {
            var locationCurve = element.Location as LocationCurve;
            // Append builds a new list for each branch, so sibling branches do not share or change
            // each other's paths.
            var newReference = subPath.Append(new Reference(element)).ToList();
            // Below the first level, both ends of each element are searched, because the end it
            // was reached through is not tracked.
            GetContinuousPaths(
                locationCurve, 
                newReference, 
                allCombos, 
                referencesInLinksForCheck, 
                ChainEnd.BothEnds,
                watch);
        }
    }

    /// <summary>
    /// Maps the chain end to end indices: FirstEnd gives 0, SecondEnd gives 1, BothEnds gives 0 and
    /// 1, and any other value throws.
    /// </summary>
    [ItemNotNull]
    [NotNull]
    private IEnumerable<int> GetApplySolids(ChainEnd option) =>
        option switch
        {
            ChainEnd.FirstEnd => Enumerable.Range(0, 1),
            ChainEnd.SecondEnd => Enumerable.Range(1, 1),
            ChainEnd.BothEnds => Enumerable.Range(0, 2),
            _ => throw new ArgumentOutOfRangeException(nameof(option), option, null),
        };
}
