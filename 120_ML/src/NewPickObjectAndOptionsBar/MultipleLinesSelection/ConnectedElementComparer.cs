/*
 * Finds chains of model lines joined end to end with a picked line and offers them as selection
 * candidates. Create walks the joins from the picked curve's first end and then from its second
 * end with the recursive CollectChains. CombineChains then pairs the two sides, OrderChains
 * reorders the result, and the references are rewrapped through the link when the pick came from a
 * Revit link. The document field is used by these helpers and is set only at the start of Create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ML.NewPickObjectAndOptionsBar.Handlers;

namespace ML.NewPickObjectAndOptionsBar.MultipleLinesSelection
{
    public class ConnectedElementComparer
    {
        private readonly LineSelectionState currentState;
        private Document document;

        public ConnectedElementComparer(LineSelectionState currentState)
        {
            this.currentState = currentState;
        }

        public IList<List<Reference>> Create(Reference reference)
        {
            // Must come first, because GetLocationCurve and ConvertToLinkReferences read this
            // field.
            document = currentState.Doc;
            List<List<Reference>> list = new List<List<Reference>>();
            // A pick inside a link becomes a reference in the linked document, so the chains are
            // built from that document's elements.
            Reference reference2 = GetReferenceInDocument(reference);
            list.Add(new List<Reference> { reference2 });
            LocationCurve locationCurve = GetLocationCurve(reference);
            // An element without a LocationCurve gives a single chain that holds only the picked
            // element.
            if (locationCurve == null)
            {
                return list;
            }

            // The seed list is both the starting chain and the first entry of list, and
            // CollectChains never changes it, so index 0 of each side stays the picked element
            // alone.
            CollectChains(locationCurve, list.First(), list, new List<Reference>(), CrolineEnd.FirstEnd);
            // Copied because list is replaced by a fresh seed before the second-end walk.
            List<List<Reference>> first = list.ToList();
            list = new List<List<Reference>> { new List<Reference> { reference2 } };
            CollectChains(locationCurve, list.First(), list, new List<Reference>(), CrolineEnd.SecondEnd);
            List<List<Reference>> second = list.ToList();
            var collection = CombineChains(first, second);
            var orderedLists = OrderChains(collection.ToList());
            return ConvertToLinkReferences(reference, orderedLists);
        }

        /// <summary>
        /// Puts the longest chain first and the shortest second, then the rest in ascending length.
        /// For lengths 1, 3, 4, 6 the order becomes 6, 1, 3, 4, and a list of one chain is returned
        /// as given.
        /// </summary>
        private List<List<Reference>> OrderChains(List<List<Reference>> list)
        {
            List<List<Reference>> list2 = list;
            if (list.Count > 1)
            {
                list.Sort((firstChain, secondChain) => firstChain.Count.CompareTo(secondChain.Count));
                list2 = new List<List<Reference>>
                {
                    list.Last(),
                    list.First()
                };
                if (list.Count > 2)
                {
                    list2.AddRange(list.Skip(1).Take(list.Count - 2));
                }
            }

            return list2;
        }

        private Reference GetReferenceInDocument(Reference reference)
        {
            Reference result = (!IsHostReference(reference) ? reference.CreateReferenceInLink() : reference);
            return result;
        }

        /// <summary>
        /// Rewraps only when the pick was in a link and its host element is a link instance, so
        /// that each chain reference points through that instance.
        /// </summary>
        private IList<List<Reference>> ConvertToLinkReferences(Reference referenceE, IList<List<Reference>> list)
        {
            if (IsHostReference(referenceE))
            {
                return list;
            }

            if (!(document.GetElement(referenceE) is RevitLinkInstance revitLinkInstance))
            {
                return list;
            }

            return list.Select((List<Reference> references) => references.Select(f => f.CreateLinkReference(revitLinkInstance)).ToList()).ToList();
        }

        private bool IsHostReference(Reference reference)
        {
            bool v = reference.LinkedElementId.Equals(ElementId.InvalidElementId);
            return v;
        }

        private LocationCurve GetLocationCurve(Reference reference)
        {
            var element = document.GetElement(reference);
            var linkedInstance = element as RevitLinkInstance;
            if (!(linkedInstance is null))
            {
                var linkedElement = linkedInstance.GetLinkDocument().GetElement(reference.LinkedElementId);
                return linkedElement.Location as LocationCurve;
            }

            return element.Location as LocationCurve;
        }

        /// <summary>
        /// Merges chains from the two walks pairwise without duplicates, and each index wraps to 1
        /// rather than 0 so the picked-only entry is paired once. Example: first = {P}, {P,A},
        /// {P,B} and second = {P}, {P,C} give P, then P+A+C, then P+B+C, and a union of everything
        /// is appended because first has more than two entries.
        /// </summary>
        private IList<List<Reference>> CombineChains(List<List<Reference>> list1, List<List<Reference>> list2)
        {
            List<List<Reference>> list = new List<List<Reference>>();
            int num = 0;
            int num2 = 0;
            int num3 = 0;
            while (num3 < Math.Max(list1.Count, list2.Count))
            {
                list.Add(list1[num].Concat(list2[num2]).Distinct(new CommonReferenceComparer())
                    .ToList());

                num = num == list1.Count - 1 ? 0 : ++num;
                if (num == 0 && list1.Count > 1)
                {
                    num = 1;
                }

                num2 = num2 == list2.Count - 1 ? 0 : ++num2;
                if (num2 == 0 && list2.Count > 1)
                {
                    num2 = 1;
                }

                num3++;
            }

            if (list1.Count > 2 || list2.Count > 2)
            {
                list.Add(list1.SelectMany(chain => chain).Concat(list2.SelectMany(chain => chain))
                    .Distinct(new CommonReferenceComparer()).ToList());
            }

            return list;
        }

        /// <summary>
        /// Depth-first walk in which lists is the chain so far and list3 collects finished chains.
        /// list4 holds the lines found at the previous step, so a branch cannot step straight onto
        /// a sibling from the same join.
        /// </summary>
        private void CollectChains(LocationCurve locationCurve, List<Reference> lists, List<List<Reference>> list3,
            List<Reference> list4, CrolineEnd curveEnd)
        {
            ElementFilter modelCurveFilter = new CurveElementFilter(CurveElementType.ModelCurve);
            // Candidates are model curves joined at the chosen ends that are not yet in this chain
            // or among the siblings, compared by element id.
            List<Element> list = GetEndIndices(curveEnd)
                .SelectMany(end => locationCurve.get_ElementsAtJoin(end).Cast<Element>())
                .Where(modelCurveFilter.PassesFilter)
                .Where(element => lists.All(reference => reference.ElementId != element.Id))
                .Where(element => list4.All(reference => reference.ElementId != element.Id))
                .Where(element => element.Location is LocationCurve)
                .ToList();
            // With no joined line left, the current chain is complete and is recorded.
            if (!CollectionHelper.HasAny(list))
            {
                list3.Add(lists);
            }

            List<Reference> list5 = list.Select(element => new Reference(element))
                .ToList();
            foreach (var item in list)
            {
                LocationCurve item2 = item.Location as LocationCurve;
                // Append makes a copy, so each branch extends its own chain.
                List<Reference> list6 = lists.Append(new Reference(item)).ToList();
                // Later steps check both ends, because the end that touches the chain is not
                // tracked, and the chain filter keeps the walk from turning back.
                CollectChains(item2, list6, list3, list5, CrolineEnd.BothEnds);
            }
        }

        /// <summary>
        /// Maps the requested end to the join indices 0 and 1 that get_ElementsAtJoin takes.
        /// </summary>
        private IEnumerable<int> GetEndIndices(CrolineEnd curveEnd)
        {
            CrolineEnd n2 = curveEnd;
            switch (n2)
            {
                case CrolineEnd.FirstEnd:
                    return Enumerable.Range(0, 1);
                case CrolineEnd.SecondEnd:
                    return Enumerable.Range(1, 1);
                case CrolineEnd.BothEnds:
                    return Enumerable.Range(0, 2);
                default:
                    throw new ArgumentOutOfRangeException("curveEnd", curveEnd, null);
            }
        }
    }
}
