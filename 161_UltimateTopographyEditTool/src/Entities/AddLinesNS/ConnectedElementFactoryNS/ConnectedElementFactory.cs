/*
 * Builds every chain of curve-based elements joined end to end with a picked element, and returns
 * them as lists of references. Create finds the picked element's location curve and runs two
 * depth-first walks, one from each end of that curve. Each walk goes through
 * CollectConnectedElements and is cut short by a settings timeout. MergeResults pairs the chains
 * found at the two ends. For a pick inside a linked model, the walk runs in the link document and
 * ConvertToCurrentDoc maps the results back to host-document references.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoryNS
{
    using ReferenceComparer = UltimateTopographyEditTool.Common.Compareres.ReferenceComparer; // here, not above: another part holds a global ReferenceComparer

    internal class ConnectedElementFactory : IConnectedElementFactory
    {
        private readonly ICurrentState _currentState;
        private readonly IFiltersFactory _filtersFactory;
        private readonly IReferenceComparer _referenceComparer;
        /// <summary>
        /// Set at the start of each Create call; GetLocationCurve and ConvertToCurrentDoc read it,
        /// so they rely on Create having run first.
        /// </summary>
        private Document _doc;

        public ConnectedElementFactory(ICurrentState currentState, IFiltersFactory filtersFactory,
            IReferenceComparer referenceComparer)
        {
            _currentState = currentState;
            _referenceComparer = referenceComparer;
            _filtersFactory = filtersFactory;
        }

        public IList<List<Reference>> Create(Reference reference)
        {
            _doc = _currentState.Document;
            var result = new List<List<Reference>>();
            // For a linked pick this becomes a reference inside the link document, so it compares
            // equal to references built from elements found during the walk.
            var currentSetReference = GetFirstReference(reference);
            var locationCurve = GetLocationCurve(reference);
            result.Add(new List<Reference>() { currentSetReference });
            // Without a location curve there are no joins to follow, so the result is just the
            // picked element alone.
            if (locationCurve is null)
                return result;

            // Each end gets its own stopwatch, so each walk is timed separately against the
            // timeout.
            var stopWatch = Stopwatch.StartNew();

            result = new List<List<Reference>>() { new List<Reference>() { currentSetReference } };
            // Each result list begins with the lone start set, and each finished chain is appended
            // after it, so index 0 always holds the start alone.
            CollectConnectedElements(locationCurve, result.First(), result, new List<Reference>(), CollectType.FirstEnd, stopWatch); //FirstEnd
            var firstResult = result.ToList();
            stopWatch.Stop();
            stopWatch = Stopwatch.StartNew();
            result = new List<List<Reference>>() { new List<Reference>() { currentSetReference } };
            CollectConnectedElements(locationCurve, result.First(), result, new List<Reference>(), CollectType.SecondEnd, stopWatch);
            var secondResult = result.ToList();
            stopWatch.Stop();

            // Combines the two walks into chains that run through the picked element from both
            // ends.
            var mergeResults = MergeResults(firstResult, secondResult);
            var convertToCurrentDoc = ConvertToCurrentDoc(reference, mergeResults);
            return convertToCurrentDoc;
        }

        private Reference GetFirstReference(Reference reference)
        {
            return IsFromCurrentDocument(reference) ? reference : reference.CreateReferenceInLink();
        }

        IList<List<Reference>> ConvertToCurrentDoc(Reference reference, IList<List<Reference>> mergeResults)
        {
            if (IsFromCurrentDocument(reference))
                return mergeResults;

            // The link instance comes from the original host reference, since _doc holds the
            // instance rather than the linked element.
            var revitLinkInstance = _doc.GetElement(reference) as RevitLinkInstance;
            if (revitLinkInstance is null)
                return mergeResults;

            var convertedList = mergeResults.Select(s =>
            {
                // Null entries are dropped, and each remaining reference is mapped into the host
                // document through the link instance.
                return s.Where(x => x is not null).Select(x => x.CreateLinkReference(revitLinkInstance)).ToList();
            });

            return convertedList.ToList();
        }

        bool IsFromCurrentDocument(Reference reference)
        {
            // A reference made in the host document has no linked element id.
            return reference.LinkedElementId.Equals(ElementId.InvalidElementId);
        }

        /// <summary>
        /// For a link instance, the curve is read from the linked element in the link document.
        /// </summary>
        private LocationCurve GetLocationCurve(Reference reference)
        {
            var element = _doc.GetElement(reference);
            return element is RevitLinkInstance link
                ? link!.GetLinkDocument()!.GetElement(reference.LinkedElementId)!.Location as
                    LocationCurve
                : element.Location as LocationCurve;
        }

        IList<List<Reference>> MergeResults(List<List<Reference>> firstSet, List<List<Reference>> secondSet)
        {
            var resultSet = new List<List<Reference>>();
            // Runs max(count) times, stepping through both lists together; an index that passes
            // its end wraps to 1, skipping the lone start set at 0. Example with 3 and 2 entries:
            // the pairs are (0,0), (1,1) and (2,1).
            for (int i = 0, j = 0, count = 0; count < Math.Max(firstSet.Count, secondSet.Count); count++)
            {
                var references = firstSet[i].Concat(secondSet[j])
                    .Distinct(new ReferenceComparer())
                    .ToList();
                resultSet.Add(references);
                switch (i == firstSet.Count - 1)
                {
                    case true:
                        i = 0;
                        break;
                    default:
                        i += 1;
                        break;
                }

                if (i == 0 && firstSet.Count > 1)
                    i = 1;

                switch (j == secondSet.Count - 1)
                {
                    case true:
                        j = 0;
                        break;
                    default:
                        j += 1;
                        break;
                }

                if (j == 0 && secondSet.Count > 1)
                    j = 1;
            }

            // When either end has more than one chain, one more set is added with every element
            // from both walks, without duplicates.
            if (firstSet.Count > 2 || secondSet.Count > 2)
            {
                resultSet.Add(firstSet.SelectMany(x => x)
                    .Concat(secondSet.SelectMany(y => y))
                    .Distinct(new ReferenceComparer()).ToList());
            }

            return resultSet;
        }

        /// <summary>
        /// Depth-first search. set is the current path; a path is stored in result once it cannot
        /// grow further.
        /// </summary>
        private void CollectConnectedElements(LocationCurve locationCurve, List<Reference> set,
            List<List<Reference>> result, List<Reference> forbiddenReferences, CollectType collectType,
            Stopwatch watch)
        {
            // For FirstEnd or SecondEnd only one end of the start curve is searched; later steps
            // search both ends of each reached curve.
            var elements = GetEnumerable(collectType)
                .SelectMany(s => locationCurve.get_ElementsAtJoin(s).Cast<Element>())
                .Where(_filtersFactory.CurveElementFilter().PassesFilter)
                .Where(x =>
                    !set.Any(y => _referenceComparer.Compare(y, new Reference(x))))
                .Where(x =>
                    !forbiddenReferences.Any(y => _referenceComparer.Compare(y, new Reference(x))))
                .Where(x => x.Location is LocationCurve)
                .ToList();

            var notAny = !elements.Any();

            // Past the timeout, each open branch is saved as it stands instead of being extended.
            if (notAny || watch.ElapsedMilliseconds > Properties.Settings.Default.GeometryRecognisingTimeout)
            {
                result.Add(set);
                return;
            }

            // These siblings become the forbidden list for every child, replacing the list from
            // the level above rather than adding to it.
            var elementReferences = elements.Select(s => new Reference(s)).ToList();

            foreach (var i in elements)
            {
                var curveElements = set.Append(new Reference(i)).ToList();
                var extractCurveFromElement = i.Location as LocationCurve;
                CollectConnectedElements(extractCurveFromElement, curveElements, result, elementReferences,
                    CollectType.BothEnds, watch);
            }
        }

        /// <summary>
        /// Maps the collect type to curve end indices, 0 and 1, for get_ElementsAtJoin.
        /// </summary>
        IEnumerable<int> GetEnumerable(CollectType collectType)
        {
            return collectType switch
            {
                CollectType.FirstEnd => Enumerable.Range(0, 1),
                CollectType.SecondEnd => Enumerable.Range(1, 1),
                CollectType.BothEnds => Enumerable.Range(0, 2),
                _ => throw new ArgumentOutOfRangeException(nameof(collectType), collectType, null)
            };
        }
    }
}
