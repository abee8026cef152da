/*
 * Keeps the set of topography elements, points and creases, that the user has highlighted in one
 * document, and applies highlight actions to it. Picked references are classified by which mark
 * storage marks their element. They are then turned into highlight elements through the points
 * collector or the crease manager. An action (invert, add, unhighlight or replace) updates each
 * element's own highlight state and the internal set together. Afterwards the set's shared
 * elevation is sent to the view model, pre-highlighting is reset and the selection-type text is
 * refreshed. Init must run first, because it sets the document and creates the set that the other
 * members read.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Linq;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.SelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.MarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS
{


    internal class HighlightedTopoElementsManager : IHighlightedTopoElementsManager
    {
        #region Private fields

        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly IViewModelManager _viewModelManager;
        private readonly IMarkStorage _pointMarkStorage;
        private readonly IEnvCreaseMarkStorage _envCreaseMarkStorage;
        private readonly ICreaseManager _creaseManager;

        /// <summary>
        /// Null until Init; HighlightNew and SetHighlightedTopoElements replace it with a new set
        /// rather than clearing it.
        /// </summary>
        private HashSet<IHighlightElement> _highlightedElements;
        private Document _doc;

        #endregion // Private fields

        #region Public methods

        public HighlightedTopoElementsManager(ITopoPointsCollector topoPointsCollector,
            IViewModelManager viewModelManager, IMarkStorage pointMarkStorage,
            IEnvCreaseMarkStorage envCreaseMarkStorage, ICreaseManager creaseManager)
        {
            _topoPointsCollector = topoPointsCollector;
            _viewModelManager = viewModelManager;
            _pointMarkStorage = pointMarkStorage;
            _envCreaseMarkStorage = envCreaseMarkStorage;
            _creaseManager = creaseManager;
        }

        /// <summary>
        /// References whose element carries neither mark, or yields no topo point, are dropped
        /// before the action runs.
        /// </summary>
        public void ProcessReferences(IList<Reference> references, HighlightAction highlightAction)
        {
            var highlightingElements = GetHighlightingElementsFromReferences(references);
            ProcessHighlightedElements(highlightingElements, highlightAction);
        }

        public void ProcessHighlightedElements(IList<IHighlightElement> highlightingElements, HighlightAction highlightAction)
        {
            // An action value not listed here changes nothing, but the three window updates below
            // still run.
            switch (highlightAction)
            {
                case HighlightAction.Invert:
                    ProcessInvertAction(highlightingElements);
                    break;
                case HighlightAction.AddToHighlighted:
                    ProcessAddToHighlightedAction(highlightingElements);
                    break;
                case HighlightAction.Unhighlight:
                    ProcessUnhighlightAction(highlightingElements);
                    break;
                case HighlightAction.HighlightNew:
                    ProcessHighlightNewAction(highlightingElements);
                    break;
            }

            SetElevationToWindow();
            ResetPrehighlighted();
            SetStringNameForElementsInWindow();
        }

        private void ResetPrehighlighted()
        {
            var selectionManager = IoCContainer.ResolveMain<ISelectionManager>();
            selectionManager.ResetPrehighlightingElements();
        }

        private void SetStringNameForElementsInWindow()
        {
            _viewModelManager.PointsSelectorSetSelectionTypeString();
        }

        private IList<IHighlightElement> GetHighlightingElementsFromReferences(IList<Reference> references)
        {
            // Null results from unmarked or unresolved references are removed here, so the actions
            // never see nulls.
            return references.Select(GetHighlightingElementsFromReference)
                .Where(x => x != null).ToList();
        }

        private IHighlightElement GetHighlightingElementsFromReference(Reference reference)
        {
            var type = GetTypeFromReference(reference);
            switch (type)
            {
                case TopoHighlightedElementType.Point:
                    return GetTopoPointFromReference(reference);
                case TopoHighlightedElementType.Line:
                    return GetCreaseFromReference(reference);
                case TopoHighlightedElementType.Invalid:
                    return null;
                default:
                    return null;
            }
        }

        private IHighlightElement GetCreaseFromReference(Reference reference)
        {
            var crease = _creaseManager.GetCreaseFromReference(reference);
            return crease;
        }

        private IHighlightElement GetTopoPointFromReference(Reference reference)
        {
            // The topo point is found by the coordinate of the first Point object in the element's
            // geometry; an element with no Point gives null.
            var geometry = _doc.GetElement(reference).get_Geometry(new Options());
            var point = geometry.FirstOrDefault(x => x is Point) as Point;
            if (point == null)
            {
                return null;
            }
            var revitPoint = _topoPointsCollector.GetTopoPointByPoint(point.Coord);
            return revitPoint;
        }

        private TopoHighlightedElementType GetTypeFromReference(Reference reference)
        {
            var element = _doc.GetElement(reference);
            // The point mark is checked first, so an element marked in both storages is treated as
            // a point.
            if (_pointMarkStorage.IsMarked(element))
            {
                return TopoHighlightedElementType.Point;
            }

            if (_envCreaseMarkStorage.IsMarked(element))
            {
                return TopoHighlightedElementType.Line;
            }

            return TopoHighlightedElementType.Invalid;
        }

        private void ProcessInvertAction(IList<IHighlightElement> highlightingElements)
        {
            foreach (var highlightingElement in highlightingElements)
            {
                // The choice uses the element's own IsHighlighted flag, not membership in the set,
                // so a highlighted element missing from the set is still unhighlighted.
                if (highlightingElement.IsHighlighted)
                {
                    UnhighlightTopoPoint(highlightingElement);
                    continue;
                }

                HighlightTopoPoint(highlightingElement);
            }
        }

        private void UnhighlightTopoPoint(IHighlightElement highlightedElement)
        {
            highlightedElement.Unhighlight();
            if (_highlightedElements.Contains(highlightedElement))
            {
                _highlightedElements.Remove(highlightedElement);
            }
        }

        private void HighlightTopoPoint(IHighlightElement highlightedElement)
        {
            highlightedElement.Highlight();
            _highlightedElements.Add(highlightedElement);
        }

        private void ProcessAddToHighlightedAction(IList<IHighlightElement> highlightedElements)
        {
            foreach (var highlightedElement in highlightedElements)
            {
                // Elements already in the set are skipped, so Highlight is not called on them a
                // second time.
                if (_highlightedElements.Contains(highlightedElement))
                {
                    continue;
                }

                highlightedElement.Highlight();
                _highlightedElements.Add(highlightedElement);
            }
        }

        private void ProcessUnhighlightAction(IList<IHighlightElement> highlightedElements)
        {
            foreach (var highlightedElement in highlightedElements)
            {
                // Only elements tracked in the set are unhighlighted; others passed in are left
                // unchanged.
                if (!_highlightedElements.Contains(highlightedElement))
                {
                    continue;
                }

                highlightedElement.Unhighlight();
                _highlightedElements.Remove(highlightedElement);
            }
        }

        private void ProcessHighlightNewAction(IList<IHighlightElement> highlightedElements)
        {
            // The old elements are unhighlighted before the set is replaced. An element in both
            // the old and the new list therefore gets Unhighlight and then Highlight.
            UnhighlightCurrentHighlighted();
            _highlightedElements = new HashSet<IHighlightElement>();
            foreach (var highlightedElement in highlightedElements)
            {
                highlightedElement.Highlight();
                _highlightedElements.Add(highlightedElement);
            }
        }

        /// <summary>
        /// Throws if Init has not been called, since the set is still null.
        /// </summary>
        public int GetNumberOfSelectedTopoElements()
        {
            return _highlightedElements.Count;
        }

        public void Init(Document doc)
        {
            _doc = doc;
            _highlightedElements = new HashSet<IHighlightElement>();
        }

        public void SetElevationToWindow()
        {
            var elevation = GetElevationValue();
            _viewModelManager.SetPointElevation(elevation);
        }

        public IList<ITopoPoint> GetHighlightedPoints()
        {
            // Only points are returned, and creases are excluded; the list is a new copy, so
            // changing it does not touch the set.
            return _highlightedElements.OfType<ITopoPoint>().ToList();
        }

        public IList<IHighlightElement> GetHighlightedElements()
        {
            return _highlightedElements.ToList();
        }

        /// <summary>
        /// Replaces the selection like HighlightNew, but does not reset pre-highlighting.
        /// </summary>
        public void SetHighlightedTopoElements(IList<IHighlightElement> highlightedElements)
        {
            UnhighlightCurrentHighlighted();
            _highlightedElements = new HashSet<IHighlightElement>();
            foreach (var highlightedPoint in highlightedElements)
            {
                HighlightTopoPoint(highlightedPoint);
            }
         
          
            SetElevationToWindow();
            SetStringNameForElementsInWindow();
        }

        private double? GetElevationValue()
        {
            // Yields a value only when every element has an elevation and all of them collapse to
            // one value under DoubleComparer. For example, 10.0 and 10.0 give 10.0, while 10.0 and
            // 12.0 give null.
            var elevations = _highlightedElements.Select(s => s.GetElevation());
            var list = elevations.ToList();
            // One element without an elevation makes the whole result null.
            if (list.Any(x => !x.HasValue))
            {
                return null;
            }

            var onlyElevations = list.Select(s => s.Value);
            var elevationsAsList = onlyElevations.Distinct(new DoubleComparer()).ToList();
            // Reached with an empty set, so nothing highlighted shows no elevation.
            if (!elevationsAsList.Any())
            {
                return null;
            }

            if (elevationsAsList.Count == 1)
            {
                var elevation = elevationsAsList.First();
                return elevation;
            }

            return null;
        }

        private void UnhighlightCurrentHighlighted()
        {
            // Only clears each element's visual state; callers then replace the set itself.
            foreach(var highlightedElement in _highlightedElements)
            {
                highlightedElement.Unhighlight();
            }
        }

        #endregion // Public methods
    }
}
