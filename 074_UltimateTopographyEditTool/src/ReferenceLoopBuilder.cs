/*
 * Given a picked reference to an element with a location curve, finds the chains of elements
 * joined end to end with it and returns them as groups of references. The search runs twice, once
 * leaving the picked element's first curve end and once its second, and each run records every
 * chain that cannot grow further. The two runs are then paired into merged groups. A pick in a
 * linked model is searched inside the link and mapped back at the end. BuildFaceGroups sets the
 * document field that every helper reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ReferenceLoopBuilder : ISubFaceGroups {
    private readonly IEditorContext editorContext;
    private readonly ISelectionFilterFactory filterFactory;
    private readonly IReferenceComparer referenceComparer;
    private Autodesk.Revit.DB.Document document;
    public ReferenceLoopBuilder(IEditorContext editorContext, ISelectionFilterFactory filterFactory, IReferenceComparer referenceComparer) {
        this.editorContext = editorContext;
        this.filterFactory = filterFactory;
        this.referenceComparer = referenceComparer;
    }
    public IList<List<Reference>> BuildFaceGroups(Reference reference) {
        document = editorContext.Document;
        List<List<Reference>> groups = new List<List<Reference>>();
        // A pick in a linked model becomes a reference inside the link's document, the same model
        // whose elements the join search returns.
        Reference startReference = ToHostReference(reference);
        groups.Add(new List<Reference> { startReference });
        LocationCurve curve = GetLocationCurve(reference);
        // An element whose location is not a curve has no join ends to follow, so the result is
        // the single group holding the picked element.
        if (!(curve is { })) {
            return groups;
        }
        // groups.First() is the seed list itself, used as the starting chain; it stays at index 0
        // and each dead-end chain is appended after it.
        CollectJoinedElements(curve, groups.First(), groups, new List<Reference>(), EndSelection.FirstEnd);
        List<List<Reference>> firstEndGroups = groups.ToList();
        groups = new List<List<Reference>> { new List<Reference> { startReference } };
        CollectJoinedElements(curve, groups.First(), groups, new List<Reference>(), EndSelection.SecondEnd);
        List<List<Reference>> secondEndGroups = groups.ToList();
        IList<List<Reference>> mergedGroups = MergeGroups(firstEndGroups, secondEndGroups);
        return ConvertLinkedReferences(reference, mergedGroups);
    }
    private Reference ToHostReference(Reference reference) {
        if (!IsHostReference(reference)) {
            return reference.CreateReferenceInLink();
        }
        return reference;
    }
    private IList<List<Reference>> ConvertLinkedReferences(Reference reference, IList<List<Reference>> groups) {
        if (IsHostReference(reference)) {
            return groups;
        }
        if (!(document.GetElement(reference) is RevitLinkInstance linkInstance)) {
            return groups;
        }
        // Each reference inside the link is turned back into a reference through the link
        // instance, keeping the group layout.
        return groups.Select(group => group.Select(item => item.CreateLinkReference(linkInstance)).ToList()).ToList();
    }
    private bool IsHostReference(Reference reference) {
        return reference.LinkedElementId.Equals(ElementId.InvalidElementId);
    }
    private LocationCurve GetLocationCurve(Reference reference) {
        Element element = document.GetElement(reference);
        if (!(element is RevitLinkInstance linkInstance)) {
            return element.Location as LocationCurve;
        }
        return linkInstance.GetLinkDocument().GetElement(reference.LinkedElementId).Location as LocationCurve;
    }
    /// <summary>
    /// Runs as many steps as the longer list has groups. Index 0 holds the bare seed in both lists
    /// and is used only at the first step, because an index that wraps goes to 1 unless its list
    /// has one group. Example: [S], A, B and [S], C give [S], A∪C, B∪C. Since one list has more
    /// than two groups, a last group holding every reference from both runs is added.
    /// </summary>
    private IList<List<Reference>> MergeGroups(List<List<Reference>> firstGroups, List<List<Reference>> secondGroups) {
        List<List<Reference>> result = new List<List<Reference>>();
        int firstIndex = 0;
        int secondIndex = 0;
        for (int step = 0; step < Math.Max(firstGroups.Count, secondGroups.Count); step++) {
            List<Reference> merged = firstGroups[firstIndex].Concat(secondGroups[secondIndex]).Distinct(new ReferenceEqualityComparer()).ToList();
            result.Add(merged);
            firstIndex = firstIndex == firstGroups.Count - 1 ? 0 : firstIndex + 1;
            if (firstIndex == 0 && firstGroups.Count > 1) {
                firstIndex = 1;
            }
            secondIndex = secondIndex == secondGroups.Count - 1 ? 0 : secondIndex + 1;
            if (secondIndex == 0 && secondGroups.Count > 1) {
                secondIndex = 1;
            }
        }
        if (firstGroups.Count > 2 || secondGroups.Count > 2) {
            result.Add(firstGroups.SelectMany(group => group).Concat(secondGroups.SelectMany(group => group)).Distinct(new ReferenceEqualityComparer()).ToList());
        }
        return result;
    }
    /// <summary>
    /// Depth-first walk. At each step it keeps the elements joined at the chosen ends that pass the
    /// selection filter, are not yet in the chain, are not siblings from the previous step and have
    /// a location curve. Each one extends a copy of the chain and is searched from both of its
    /// ends. A chain with no such element is recorded.
    /// </summary>
    private void CollectJoinedElements(LocationCurve curve, List<Reference> chain, List<List<Reference>> groups, List<Reference> siblings, EndSelection ends) {
        List<Element> joinedElements = GetJoinEnds(ends)
            .SelectMany(end => curve.get_ElementsAtJoin(end).Cast<Element>())
            .Where(filterFactory.GetElementFilter().PassesFilter)
            .Where(element => chain.All(item => !item.ElementId.Equals(element.Id)))
            .Where(element => siblings.All(item => !item.ElementId.Equals(element.Id)))
            .Where(element => element.Location is LocationCurve)
            .ToList();
        if (!joinedElements.Any()) {
            groups.Add(chain);
        }
        // These references become each branch's sibling list, so a branch never steps sideways to
        // another element joined at the same point.
        List<Reference> joinedReferences = joinedElements.Select(element => new Reference(element)).ToList();
        foreach (Element element in joinedElements) {
            LocationCurve joinedCurve = element.Location as LocationCurve;
            List<Reference> extendedChain = chain.Append(new Reference(element)).ToList();
            CollectJoinedElements(joinedCurve, extendedChain, groups, joinedReferences, EndSelection.BothEnds);
        }
    }
    private IEnumerable<int> GetJoinEnds(EndSelection ends) {
        switch (ends) {
            case EndSelection.FirstEnd:
                return Enumerable.Range(0, 1);
            case EndSelection.SecondEnd:
                return Enumerable.Range(1, 1);
            case EndSelection.BothEnds:
                return Enumerable.Range(0, 2);
            default:
                throw new System.ArgumentOutOfRangeException(nameof(ends), ends, null);
        }
    }
}
