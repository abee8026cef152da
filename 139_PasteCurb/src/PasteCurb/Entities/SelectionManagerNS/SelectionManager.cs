/*
 * Keeps one HighlightedSet per picked element, keyed by element id, and turns picks into
 * highlighting: an edge pick toggles the nearest loop part, a loop pick toggles the whole nearest
 * loop, and a two-point pick highlights the stretch between the points on one loop. When an
 * element gives no valid set, PreSelection either posts a too-difficult-geometry message or sets
 * conform-to-curve on the element and repeats the same selection, once a change-to-conform error
 * transaction commits. The cached sets feed ReHighlightAll and GetCurbCurves until Reset clears
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PasteCurb.Common.Co.Transaction;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using PasteCurb.Common.Filters;
using PasteCurb.Entities.ConformToCurveSetterNS;
using PasteCurb.Entities.MessagesNS.ChangeToConformErrorNS;
using PasteCurb.Entities.MessagesNS.TooDifficultGeometryHostMessageNS;
using PasteCurb.Entities.TransactionManagerNS;

namespace PasteCurb.Entities.SelectionManagerNS
{
    public class SelectionManager : ISelectionManager
    {
        private readonly ITooDifficultGeometryHostMessage _tooDifficultGeometryHostMessage;
        private readonly IChangeToConformError _changeToConformError;
        private readonly ITransactionManager _transactionManager;
        private readonly IConformToCurveSetter _conformToCurveSetter;
        /// <summary>
        /// Cache of built sets. Only valid sets are added, so an element whose set was invalid is
        /// rebuilt on its next pick.
        /// </summary>
        private Dictionary<ElementId, HighlightedSet> _unloadedHighlightedSets;

        public SelectionManager(ITooDifficultGeometryHostMessage tooDifficultGeometryHostMessage,
          IChangeToConformError changeToConformError,
          ITransactionManager transactionManager,
          IConformToCurveSetter conformToCurveSetter)
        {
            _tooDifficultGeometryHostMessage = tooDifficultGeometryHostMessage;
            _changeToConformError = changeToConformError;
            _transactionManager = transactionManager;
            _conformToCurveSetter = conformToCurveSetter;
            _unloadedHighlightedSets = new Dictionary<ElementId, HighlightedSet>();
        }
        /// <summary>
        /// True when at least one cached set reports itself fully highlighted; false for an empty
        /// cache.
        /// </summary>
        public bool IsAnyHighlighted => _unloadedHighlightedSets.Any(x => x.Value.IsFullyHighlighted);

        /// <summary>
        /// Returns the cached set for the reference's element, or builds one from the element; the
        /// result may be invalid, so callers check IsValid.
        /// </summary>
        public HighlightedSet GetHighlightedSet(Document doc, Reference reference)
        {
            return GetUnloadedHighlightedSet(reference) ??
                   GetLoadedHighlightedSet(doc, reference);
        }
        private HighlightedSet GetUnloadedHighlightedSet(Reference reference)
        {
            if (!_unloadedHighlightedSets.ContainsKey(reference.ElementId))
            {
                return null;
            }

            return _unloadedHighlightedSets[reference.ElementId];
        }
        /// <summary>
        /// Builds a new set from the referenced element on every call. Because only valid ones are
        /// cached, a retried selection after PreSelection gets a fresh set from the changed
        /// element.
        /// </summary>
        private HighlightedSet GetLoadedHighlightedSet(Document doc, Reference reference)
        {
            var loadedSet = new HighlightedSet(doc.GetElement(reference));
            if (loadedSet.IsValid)
            {
                _unloadedHighlightedSets.Add(reference.ElementId, loadedSet);
            }
            return loadedSet;
        }

        /// <summary>
        /// Toggles the loop part nearest the picked point: a fully highlighted part is
        /// unhighlighted, any other is highlighted. A pick with no nearest loop does nothing.
        /// </summary>
        public void WholeEdgeSelection(Document doc, Reference reference)
        {
            var set = GetHighlightedSet(doc, reference);
            if (!set.IsValid)
            {
                PreSelection(reference, null, doc, Option.Edge);
                return;
            }
            var nearestLoop = set.GetNearestLoop(reference.GlobalPoint);
            if (nearestLoop == null)
            {
                return;
            }
            var part = nearestLoop.GetNearestPart(reference.GlobalPoint);
            if (part.IsFullyHighlighted)
            {
                part.Unhighlight();
            }
            else
            {
                part.Highlight();
            }
        }

        /// <summary>
        /// Handles an element whose set is invalid. An element that fails the
        /// floor-or-roof-with-project-to-side filter only gets the message transaction; any other
        /// goes on only if the conform error transaction commits.
        /// </summary>
        private void PreSelection(Reference firstReference, Reference secondReference, Document doc, Option option)
        {
            var element = doc.GetElement(firstReference);
            if (IfNotFloorOrRoof(element))
            {
                IfNotFloorOrRoof(doc);
                return;
            }
            // A false result means the transaction did not end Committed, and the element is left
            // unchanged.
            if (!TryUnSetConformToCurve(doc))
            {
                return;
            }
            AddToCollection(firstReference, secondReference, doc, option);
        }
        private void IfNotFloorOrRoof(Document doc)
        {
            using (var trans = new Transaction(doc))
            {
                trans.Start(Name.RemoveUnavailableFloors);
                _transactionManager.AvailableWarningsAsModeless(trans);
                _tooDifficultGeometryHostMessage.Post(doc, new List<ElementId>());
                trans.Commit();
            }
        }
        /// <summary>
        /// Posts the change-to-conform error with an empty id list inside its own transaction and
        /// reports whether that transaction ended Committed. The status is read after Commit
        /// because Commit can finish in a state other than Committed.
        /// </summary>
        private bool TryUnSetConformToCurve(Document doc)
        {
            using (var trans = new Transaction(doc))
            {
                trans.Start(Name.RemoveUnavailableFloors);
                _changeToConformError.Post(doc, new List<ElementId>());
                trans.Commit();
                var transactionStatus = trans.GetStatus();
                return Equals(transactionStatus, TransactionStatus.Committed);
            }
        }
        private void AddToCollection(Reference firstReference, Reference secondReference, Document doc, Option option)
        {
            // Conform-to-curve is set in its own committed transaction before re-dispatching, so
            // the fresh set built by the retried selection reads the changed element.
            SetConformToCurve(firstReference, doc);

            // Re-enters the public selection method for the option, which calls GetHighlightedSet
            // again; any other Option value throws.
            switch (option)
            {
                case Option.Edge:
                    WholeEdgeSelection(doc, firstReference);
                    break;
                case Option.TwoPoints:
                    PartEdgeSelection(doc, firstReference, secondReference);
                    break;
                case Option.Loop:
                    LoopSelection(doc, firstReference);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(option), option, null);
            }
        }
        private void SetConformToCurve(Reference reference, Document doc)
        {
            using (var trans = new Transaction(doc))
            {
                trans.Start(Name.IsIfConform + " " + Name.Set);
                var element = doc.GetElement(reference);
                _conformToCurveSetter.Set(element);
                trans.Commit();
            }
        }
        private bool IfNotFloorOrRoof(Element element)
        {
            return !FiltersFactory.IsFloorOrRoofWithProjectToSide(element);
        }
        /// <summary>
        /// Highlights the stretch between two picked points on one loop. Nothing happens when the
        /// points lie on different elements or nearest to different loops.
        /// </summary>
        public void PartEdgeSelection(Document doc, Reference firstReference, Reference secondReference)
        {
            var nearestLoop = GetNearestLoop(doc, firstReference, secondReference);
            if (nearestLoop == null)
            {
                return;
            }
            nearestLoop.Highlight(firstReference.GlobalPoint, secondReference.GlobalPoint);
        }
        private HighlightedLoop GetNearestLoop(Document doc, Reference firstReference, Reference secondReference)
        {
            // Two picks on different elements cannot share a loop.
            if (!firstReference.ElementId.Equals(secondReference.ElementId))
            {
                return null;
            }

            var set = GetHighlightedSet(doc, firstReference);
            if (!set.IsValid)
            {
                // PreSelection re-runs PartEdgeSelection with both references, so this call
                // returns null and leaves the highlighting to that retry.
                PreSelection(firstReference, secondReference, doc, Option.TwoPoints);
                return null;
            }
            var nearestLoopFirst = set.GetNearestLoop(firstReference.GlobalPoint);
            var nearestLoopSecond = set.GetNearestLoop(secondReference.GlobalPoint);

            // Both points must resolve to the same loop; otherwise no highlight is made.
            return nearestLoopFirst == nearestLoopSecond ? nearestLoopFirst : null;
        }
        /// <summary>
        /// Toggles the loop nearest the pick as a whole: it is unhighlighted when fully
        /// highlighted, otherwise fully highlighted.
        /// </summary>
        public void LoopSelection(Document doc, Reference reference)
        {
            var set = GetHighlightedSet(doc, reference);
            if (!set.IsValid)
            {
                PreSelection(reference, null, doc, Option.Loop);
                return;
            }
            var nearestLoop = set.GetNearestLoop(reference.GlobalPoint);
            if (nearestLoop.IsFullyHighlighted)
            {
                nearestLoop.Unhighlight();
            }
            else
            {
                nearestLoop.FullHighlight();
            }
        }
        /// <summary>
        /// Re-applies highlighting to every highlighted curve of every cached set.
        /// </summary>
        public void ReHighlightAll()
        {
            var elementsToHighlight = GetHighlightedCurves();
            ReHighlight(elementsToHighlight);
        }
        /// <summary>
        /// Flattens the Curbs of all highlighted curves across all cached sets into one list; empty
        /// when nothing is cached.
        /// </summary>
        public IList<CurbCurve> GetCurbCurves()
        {
            return GetHighlightedCurves().SelectMany(x => x.Curbs).ToList();
        }
        /// <summary>
        /// Drops every cached set by replacing the dictionary, so later picks rebuild sets from the
        /// document.
        /// </summary>
        public void Reset()
        {
            _unloadedHighlightedSets = new Dictionary<ElementId, HighlightedSet>();
        }

        private IList<HighlightedCurve> GetHighlightedCurves()
        {
            return _unloadedHighlightedSets
              .Select(x => x.Value)
              .SelectMany(x => x.GetHighlightedCurves())
              .ToList();
        }
        private void ReHighlight(IList<HighlightedCurve> geometryToHighlight)
        {
            foreach (var highlightedLoopPart in geometryToHighlight)
            {
                highlightedLoopPart.ReHighlight();
            }
        }
    }
}
