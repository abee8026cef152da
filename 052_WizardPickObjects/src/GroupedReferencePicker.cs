/*
 * Starting from a picked curve element, this finds chains of DirectShape elements whose single
 * curve shares an endpoint with it and returns candidate groups of references.
 * GetGroupedReferences runs two recursive walks through DetectConnectedElements, one leaving the
 * picked curve's start point and one its end point. Each walk collects growing chains into a list
 * whose first entry is the picked reference alone. CollectiveProcessing then pairs the chains of
 * both walks into merged lists. A pick made through a link instance is worked on in link-document
 * form and turned back into link references before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using MultiPickObject = WizardPickObjects.MultiPickObject;

/// <summary>
/// References must be in host file coordinates.
/// </summary>
internal sealed class GroupedReferencePicker : PickProcessorBase
{
    private Document _doc;
    private MultiPickObject.PickProcessorOptions _options;


    public GroupedReferencePicker(Document doc, MultiPickObject.PickProcessorOptions options = null)
    {
        this._doc = doc;
        // A null argument falls back to default options, so _options is set after construction;
        // DetectConnectedElements reads SelectElementsInGroups from it.
        this._options = options ?? new MultiPickObject.PickProcessorOptions();
    }

    public override IList<List<Reference>> GetGroupedReferences(Reference reference)
    {
        List<List<Reference>> resultRerencesList = new List<List<Reference>>();

        // A reference into a linked file is converted with CreateReferenceInLink;
        // ReplaceIfHostElemenNotResulting converts results back at the end.
        var currentrefence = ReferenceToHostFile(reference);
        resultRerencesList.Add(new List<Reference> { currentrefence });
        var element = _doc.GetElement(reference);
        // The first level searches only curve end 0; deeper levels search both ends of each found
        // element.
        DetectConnectedElements(element, resultRerencesList.First(), resultRerencesList, new List<Reference>(), GroupSlot.BeforeOrigin);
        var checkList = resultRerencesList.ToList();
        // The list is rebuilt so the end-1 walk starts from the same single-reference entry as the
        // end-0 walk.
        resultRerencesList = new List<List<Reference>> { new List<Reference> { currentrefence } };
        DetectConnectedElements(element, resultRerencesList.First(), resultRerencesList, new List<Reference>(), GroupSlot.AfterOrigin);
        var checkList2 = resultRerencesList.ToList();
        var newResultRerencesList = CollectiveProcessing(checkList, checkList2);
       
        // When more than one merged list holds several references, only the first is kept; it
        // comes from the two single-reference entries, so it holds the picked reference only.
        var morethanOneGroupFound = newResultRerencesList.Where(x => x.Count() > 1).Count() > 1;
        if (morethanOneGroupFound)
            newResultRerencesList = newResultRerencesList.Take(1).ToList();

        var processedResult = ReplaceIfHostElemenNotResulting(reference, newResultRerencesList);
        return processedResult;
    }

    private IList<List<Reference>> ReplaceIfHostElemenNotResulting(Reference originalReference, IList<List<Reference>> result)
    {
        // Host references pass through unchanged; only link picks are rewritten.
        if (!IsReferenceInHostFile(originalReference))
        {
            var linkInstanceElement = _doc.GetElement(originalReference) as RevitLinkInstance;
            // If the pick does not resolve to a RevitLinkInstance, the lists are returned as they
            // are.
            if (linkInstanceElement == null)
                return result;

            result = result.Select(x =>
            {
                return x.Select(y =>
                {
                    return y.CreateLinkReference(linkInstanceElement);
                }).ToList();
            }).ToList();

        }

        return result;
    }


    /// <summary>
    /// Depth-first walk. For A touching B at end 0 and B touching C, the globalResultReferencesList
    /// becomes [[A],[A],[A,B]], because a chain is added only when it can be extended further.
    /// </summary>
    private void DetectConnectedElements(Element originalElement, List<Reference> originalReferences, List<List<Reference>> globalResultReferencesList, List<Reference> resultRerencesList, GroupSlot mode)
    {
        ReferenceComparer2 comparer = new ReferenceComparer2(_doc);

        // Elements already in the chain are excluded so the walk cannot step back, and siblings
        // from the same level are excluded so they are not revisited as children.
        var elementsResult = GetWaySelectionItreration(mode)
            .SelectMany(way => GetAllElementsConnectedToOriginLine(originalElement, way))
            .Where(x => !originalReferences.Any(r => comparer.Equals(r, new Reference(x))))
            .Where(x => !resultRerencesList.Any(r => comparer.Equals(r, new Reference(x))))
            .ToList();

        // Members of model groups are dropped unless SelectElementsInGroups is true.
        if (!(this._options?.SelectElementsInGroups ?? false))
            elementsResult = elementsResult.Where(x => x.GroupId == ElementId.InvalidElementId).ToList();

        var elements1Erferences = elementsResult.Select(x => new Reference(x)).ToList();
        if (CollectionHelper.HasItems(elementsResult))
        {
            globalResultReferencesList.Add(originalReferences);
        }

        foreach (var resultElement in elementsResult)
        {
            var currentReferences = originalReferences.Append(new Reference(resultElement)).ToList();
            // The sibling list is passed on so a child's search skips the other elements found
            // beside it.
            DetectConnectedElements(resultElement, currentReferences, globalResultReferencesList, elements1Erferences, GroupSlot.BeforeAndAfter);
        }
    }

    /// <summary>
    /// Every call scans all DirectShape elements in the document. Only those whose geometry has
    /// exactly one top-level Curve are candidates, and a candidate matches when either of its
    /// endpoints IsAlmostEqualTo the chosen end of the current curve.
    /// </summary>
    private List<Element> GetAllElementsConnectedToOriginLine(Element currentElement, int way)
    {
        var curve = GetCurve(currentElement);

        var lineEndPoint = curve.GetEndPoint(way);

        var elements1 = new List<Element>();
        var elements1NonConnected = new List<Element>();
        var elementsDirectShape = new FilteredElementCollector(_doc).OfClass(typeof(DirectShape)).ToList();
        foreach (var elemDirectShape in elementsDirectShape)
        {
            var geometryElementDirectShape = elemDirectShape.get_Geometry(new Options() { ComputeReferences = true, IncludeNonVisibleObjects = true });
            if (geometryElementDirectShape == null)
                continue;

            var geometries1 = geometryElementDirectShape.OfType<Curve>();
            if (geometries1.Count().Equals(1))
                elements1NonConnected.Add(elemDirectShape);
        }
        foreach (var element in elements1NonConnected.Where(x => !x.Id.Equals(currentElement.Id)))
        {
            var curveGeo = GetCurve(element);
            for (int i = 0; i < 2; i++)
            {
                var curveEndPoint = curveGeo.GetEndPoint(i);
                if (lineEndPoint.IsAlmostEqualTo(curveEndPoint))
                {
                    elements1.Add(element);
                    break;
                }
            }
        }
        return elements1;
    }

    /// <summary>
    /// This pairs the lists cyclically for Max(count1, count2) rounds. For counts 3 and 2 the pairs
    /// are (0,0), (1,1) and (2,1); a union of everything is then added because 3 &gt; 2.
    /// </summary>
    private IList<List<Reference>> CollectiveProcessing(IList<List<Reference>> referenceLists1, IList<List<Reference>> referenceLists2)
    {
        List<List<Reference>> resultList = new List<List<Reference>>();
        int refListsCounter1 = 0;
        int refListsCounter2 = 0;
        for (int i = 0; i < Math.Max(referenceLists1.Count, referenceLists2.Count); i++)
        {
            var currentReferencesList = referenceLists1[refListsCounter1].Concat(referenceLists2[refListsCounter2]).Distinct(new ReferenceComparer2(_doc)).ToList();
            resultList.Add(currentReferencesList);
            // When a counter wraps, it jumps to 1 if possible. Index 0 is the lone picked
            // reference, so it is reused only when it is the sole list.
            refListsCounter1 = refListsCounter1 == referenceLists1.Count - 1 ? 0 : refListsCounter1 + 1;
            if (refListsCounter1 == 0 && referenceLists1.Count > 1)
                refListsCounter1 = 1;


            refListsCounter2 = refListsCounter2 == referenceLists2.Count - 1 ? 0 : refListsCounter2 + 1;
            if (refListsCounter2 == 0 && referenceLists2.Count > 1)
                refListsCounter2 = 1;
        }
        // With more than two lists on either side, one extra list holding every distinct reference
        // from both walks is appended.
        if (referenceLists1.Count() > 2 || referenceLists2.Count() > 2)
            resultList.Add(referenceLists1.SelectMany(x => x).Concat(referenceLists2.SelectMany(x => x)).Distinct(new ReferenceComparer2(_doc)).ToList());

        return resultList;
    }


    /// <summary>
    /// 0 means curve end 0 and 1 means curve end 1. Any other mode yields no ends, so no search
    /// happens.
    /// </summary>
    private IEnumerable<int> GetWaySelectionItreration(GroupSlot mode)
    {
        GroupSlot modeMask = mode;
        switch (modeMask)
        {
            case GroupSlot.BeforeOrigin:
                return Enumerable.Range(0, 1);

            case GroupSlot.AfterOrigin:
                return Enumerable.Range(1, 1);

            case GroupSlot.BeforeAndAfter:
                return Enumerable.Range(0, 2);

            default:
                return new List<int>();
        }

    }

    private Reference ReferenceToHostFile(Reference reference)
    {
        return IsReferenceInHostFile(reference) ? reference : reference.CreateReferenceInLink();
    }

    private bool IsReferenceInHostFile(Reference reference)
    {
        return reference.LinkedElementId.Equals(ElementId.InvalidElementId);
    }

    private Curve GetCurve(Element element)
    {
        // The first Curve in the element's geometry is used, or null if there is none.
        return element.get_Geometry(new Options() { ComputeReferences = true, IncludeNonVisibleObjects = true }).OfType<Curve>().FirstOrDefault();
    }
}
