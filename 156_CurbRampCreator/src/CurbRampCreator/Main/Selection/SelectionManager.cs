/*
 * Caches one HighlightedSet per host element id and answers selection queries against it. A set is
 * built on first request from a Reference or an Element and is stored only when valid, so an
 * invalid host is rebuilt on every request. GetDataForBuildingRamp fills a DataFromSelection from
 * the loop nearest the picked point, and segment highlighting needs both picks on the same element
 * and loop. ReHighlightAll and GetCurbCurves walk the highlighted curves of every cached set, and
 * Reset drops the whole cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurbRampCreator.Common;
using CurbRampCreator.Entities;
using CurbRampCreator.Main.Selection.ManualSelection.Entities.FiltersFactory;
using CurbRampCreator.Handlers;
using CurbRampCreator.Main.Selection.Highlight;
using Exception = System.Exception;

namespace CurbRampCreator.Main.Selection
{
    public class SelectionManager
    {
        private readonly ConformToCurveSetter _conformToCurveSetter;
        /// <summary>
        /// Keyed by host element id, the cache holds only sets whose IsValid was true when they
        /// were built.
        /// </summary>
        Dictionary<ElementId, HighlightedSet> _cache;

        public SelectionManager(ConformToCurveSetter conformToCurveSetter)
        {
            _conformToCurveSetter = conformToCurveSetter;
            _cache = new Dictionary<ElementId, HighlightedSet>();
        }

        /// <summary>
        /// This is false when the cache is empty.
        /// </summary>
        public bool IsAnyHighlighted => _cache.Any(x => x.Value.IsAnyHighlighted);

        public HighlightedSet GetHighlightedSet(Document doc, Reference reference)
        {
            // The cache is checked first, so the Add in CreateObject never meets a duplicate key
            // on this path.
            var loop = GetCachedObject(reference) 
                    ?? CreateObject(doc, reference);
            return loop;
        }

        private HighlightedSet GetCachedObject(Reference reference)
        {
            var loop = _cache.ContainsKey(reference.ElementId) ? _cache[reference.ElementId] : null;
            return loop;
        }

        private HighlightedSet CreateObject(Document doc, Reference e)
        {
            var set = new HighlightedSet(doc.GetElement(e));

            // An invalid set is returned but not cached, so callers must check IsValid; the
            // callers in this class do.
            if(set.IsValid)
            _cache.Add(e.ElementId, set);

            return set;
        }

        private HighlightedSet CreateObject(Document doc, Element e)
        {
            var set = new HighlightedSet(e);
            if (set.IsValid)
                _cache.Add(e.Id, set);

            return set;
        }

        #region Auto ramp building
        public DataFromSelection GetDataForBuildingRamp(Document doc, Reference firstReference)
        {
            var model = new DataFromSelection();

            var highlightedSet = GetHighlightedSet(doc, firstReference);
            if (!highlightedSet.IsValid)
                return null;

            // The loop nearest the picked global point is taken as the curb edge, and PickedEdge
            // joins all of its curves into one spline.
            var highlightedLoop = highlightedSet.GetNearestLoop(firstReference.GlobalPoint);

            model.HighlightedLoop = highlightedLoop;
            model.PickedHostSolid = highlightedSet.HostSolid;
            // The id is stored as text; CurbHostFilterTarget later compares against this same
            // string to exclude the host.
            model.PickedHostElement = highlightedSet.HostId.ToString();
            model.FirstReference = firstReference;

            model.PickedEdge = highlightedLoop.CombineAllCurvesToSpline();

            return model;
        }
        #endregion


        public HighlightedLoop GetCurrentHighlightedLoop(Document doc, Element element, XYZ point)
        {
            HighlightedLoop model = null;

            // This applies the same cache-or-build rule as GetHighlightedSet, but starts from an
            // element the caller already holds.
            var highlightedSet = _cache.ContainsKey(element.Id) ? _cache[element.Id] : CreateObject(doc, element);
            if (!highlightedSet.IsValid)
                return null;

            // The result is null if the set has no loops.
            model = highlightedSet.GetNearestLoop(point);

            return model;
        }



        #region Not used
        
        private void PartEdgeSelection(Reference firstReference, Reference secondReference, Document doc)
        {
            CreateCacheObject(firstReference, doc);
            PartEdgeSelection(doc, firstReference, secondReference);
        }

        private void CreateCacheObject(Reference firstReference, Document doc)
        {

            // Runs ConformToCurveSetter.Set on the picked element inside its own transaction. The
            // finally disposes it, and disposing a started but uncommitted transaction rolls it
            // back.
            var t = new Transaction(doc);
            try
            {
                t.Start("Создание объекта подсветки!");
                var element = doc.GetElement(firstReference);
                _conformToCurveSetter.Set(element);
                t.Commit();
            }
            finally
            {
                t.Dispose();
            }
        }

        private bool TypeMatches(Element element)
        {
            bool matches = CommonFilters.IsFloorOrRoofWithProjectToSide(element);
            return matches;
        }
        #endregion


        public void PartEdgeSelection(Document doc, Reference firstReference, Reference secondReference)
        {
            HighlightedLoop highlightedLoop = HighlightSegment(doc, firstReference, secondReference);

            if(highlightedLoop == null)
                return;

            // When the two picks fall on different elements or different loops, nothing is
            // highlighted.
            highlightedLoop.Highlight(firstReference.GlobalPoint, secondReference.GlobalPoint);
        }

        private HighlightedLoop HighlightSegment(Document doc, Reference firstReference, Reference secondReference)
        {
            // Picks on two different elements never form a segment.
            if (!firstReference.ElementId.Equals(secondReference.ElementId))
                return null;

            var highlightedSet = GetHighlightedSet(doc, firstReference);
            if(!highlightedSet.IsValid)
                return null;

            var firstLoop = highlightedSet.GetNearestLoop(firstReference.GlobalPoint);
            var secondLoop = highlightedSet.GetNearestLoop(secondReference.GlobalPoint);

            // This is a reference comparison, which holds because both loops come from the same
            // set instance.
            var sameLoop = (firstLoop == secondLoop);
            return sameLoop ? firstLoop : null;
        }


        public void ReHighlightAll()
        {
           // Re-applies highlighting from the cached state; SelectionBL calls it right after
           // changing view visibility.
           var curves = GetHighlightedCurves();
           ReHighlight(curves);
        }

        public IList<CurbCurve> GetCurbCurves()
        {
            var curveList = GetHighlightedCurves()
                .SelectMany(highlightedCurve => highlightedCurve.GetCurbCurves())
                .ToList();

            return curveList;
        }

        public void Reset()
        {
            // The dictionary is replaced rather than cleared, so all cached sets and their
            // highlight state are dropped.
            _cache = new Dictionary<ElementId, HighlightedSet>();
        }

        private IList<HighlightedCurve> GetHighlightedCurves()
        {
            // Curves are collected from every cached set, and only valid sets are ever in the
            // cache.
            var highlightedCurves = _cache.Select(keyValue => keyValue.Value)
                .SelectMany(highlightedSet => highlightedSet.GetHighlightedCurvesWithParts())
                .ToList();

            return highlightedCurves;
        }

        private void ReHighlight(IList<HighlightedCurve> highlightedCurves)
        {
            foreach (var highlightedCurve in highlightedCurves)
            {
                highlightedCurve.ReHighlight();
            }
        }
    }
}
