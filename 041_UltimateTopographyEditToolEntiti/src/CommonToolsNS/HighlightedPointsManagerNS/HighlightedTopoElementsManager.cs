/*
 * Keeps the set of highlighted topography points and crease lines for one document and applies
 * highlight actions to it. Revit references are turned into elements by checking which mark
 * storage recognises them. Point marks lead to a topo point looked up by its coordinates, and
 * crease marks lead to a crease from the crease manager; references that resolve to nothing are
 * dropped. Each action updates both each element's own highlight state and the set. Afterwards the
 * shared elevation goes to the view model, pre-highlighting in the selection manager is reset and
 * the selection type text is refreshed. Init must run first, since it stores the document and
 * creates the set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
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
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly IViewModelManager _viewModelManager;
        private readonly IMarkStorage _pointMarkStorage;
        private readonly IEnvCreaseMarkStorage _envCreaseMarkStorage;
        private readonly ICreaseManager _creaseManager;
        /// <summary>
        /// Elements now highlighted, created by Init and replaced by HighlightNew and
        /// SetHighlightedTopoElements; membership uses the elements' own equality.
        /// </summary>
        private HashSet<IHighlightElement> _highlightedElements;
        /// <summary>
        /// Document used to resolve references; stays null until Init is called.
        /// </summary>
        private Document _doc;

        public HighlightedTopoElementsManager(
            ITopoPointsCollector topoPointsCollector,
            IViewModelManager viewModelManager,
            IMarkStorage pointMarkStorage,
            IEnvCreaseMarkStorage envCreaseMarkStorage,
            ICreaseManager creaseManager)
        {
            _topoPointsCollector = topoPointsCollector;
            _viewModelManager = viewModelManager;
            _pointMarkStorage = pointMarkStorage;
            _envCreaseMarkStorage = envCreaseMarkStorage;
            _creaseManager = creaseManager;
        }

        public void ProcessReferences(IList<Reference> references, HighlightAction highlightAction)
        {
            // References that map to no point or crease are left out before the action runs, so an
            // empty or unmatched selection applies the action to nothing.
            var highlightingElements = GetHighlightingElementsFromReferences(references);
            ProcessHighlightedElements(highlightingElements, highlightAction);
        }

        public void ProcessHighlightedElements(IList<IHighlightElement> highlightingElements, HighlightAction highlightAction)
        {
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
            // The window updates run after the set has changed, so the elevation shown reflects
            // the new selection; an action value outside the four cases changes nothing but still
            // triggers them.
            SetElevationToWindow();
            ResetPrehighlighted();
            SetStringNameForElementsInWindow();
        }

        private void ResetPrehighlighted()
        {
            IoCContainer.ResolveMain<ISelectionManager>().ResetPrehighlightingElements();
        }
        
        private void SetStringNameForElementsInWindow()
        {
            _viewModelManager.PointsSelectorSetSelectionTypeString();
        }

        private IList<IHighlightElement> GetHighlightingElementsFromReferences(IList<Reference> references)
        {
            var highlightingElementsNull = references.Select(GetHighlightingElementsFromReference);
            // A reference yields null when its element has neither mark or its point can't be
            // found, and such nulls are filtered out here.
            return highlightingElementsNull.Where(x => x != null).ToList();
        }

        private IHighlightElement GetHighlightingElementsFromReference(Reference reference)
        {
            var type = GetTypeFromReference(reference);
            var point = type switch
            {
                TopoHighlightedElementType.Point => GetTopoPointFromReference(reference),
                TopoHighlightedElementType.Line => GetCreaseFromReference(reference),
                _ => null
            };
            return point;
        }

        private IHighlightElement GetCreaseFromReference(Reference reference)
        {
            return _creaseManager.GetCreaseFromReference(reference);
        }

        private IHighlightElement GetTopoPointFromReference(Reference reference)
        {
            // Takes the first Point among the element's geometry objects; an element with no Point
            // geometry gives null and is dropped.
            var point = _doc.GetElement(reference).get_Geometry(new Options())
                            .FirstOrDefault(x => x is Autodesk.Revit.DB.Point) as Autodesk.Revit.DB.Point;
            return point == null ? null : _topoPointsCollector.GetTopoPointByPoint(point.Coord);
        }

        private TopoHighlightedElementType GetTypeFromReference(Reference reference)
        {
            var element = _doc.GetElement(reference);
            // The point mark is checked first, so an element carrying both marks is treated as a
            // point.
            if (_pointMarkStorage.IsMarked(element)) return TopoHighlightedElementType.Point;
            if (_envCreaseMarkStorage.IsMarked(element)) return TopoHighlightedElementType.Line;
            return TopoHighlightedElementType.Invalid;
        }

        private void ProcessInvertAction(IList<IHighlightElement> highlightingElements)
        {
            foreach (var highlightingElement in highlightingElements)
            {
                // Invert follows each element's own IsHighlighted flag, not membership in the set.
                if (highlightingElement.IsHighlighted)
                    UnhighlightTopoPoint(highlightingElement);
                else
                    HighlightTopoPoint(highlightingElement);
            }
        }

        private void UnhighlightTopoPoint(IHighlightElement highlightedElement)
        {
            highlightedElement.Unhighlight();
            if (_highlightedElements.Contains(highlightedElement)) _highlightedElements.Remove(highlightedElement);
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
                // Elements already in the set are skipped, so they are not highlighted a second
                // time.
                if (_highlightedElements.Contains(highlightedElement)) continue;
                highlightedElement.Highlight();
                _highlightedElements.Add(highlightedElement);
            }
        }

        private void ProcessUnhighlightAction(IList<IHighlightElement> highlightedElements)
        {
            foreach (var highlightedElement in highlightedElements)
            {
                // Elements outside the set are left alone, even if their own flag says they are
                // highlighted.
                if (!_highlightedElements.Contains(highlightedElement)) continue;
                highlightedElement.Unhighlight();
                _highlightedElements.Remove(highlightedElement);
            }
        }

        private void ProcessHighlightNewAction(IList<IHighlightElement> highlightedElements)
        {
            // Elements in the old set are unhighlighted first, so only the new ones stay
            // highlighted once the set is replaced.
            UnhighlightCurrentHighlighted();
            _highlightedElements = new HashSet<IHighlightElement>();
            foreach (var highlightedElement in highlightedElements)
            {
                highlightedElement.Highlight();
                _highlightedElements.Add(highlightedElement);
            }
        }

        public int GetNumberOfSelectedTopoElements()
        {
            // Counts both points and creases; Init must have been called first.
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
            // Only topo points are returned, and highlighted creases are left out.
            return _highlightedElements.OfType<ITopoPoint>().ToList();
        }

        public IList<IHighlightElement> GetHighlightedElements()
        {
            // Returns a new list, so callers can't change the internal set through it.
            return _highlightedElements.ToList();
        }

        /// <summary>
        /// Replaces the selection like HighlightNew and refreshes the elevation and the type text,
        /// but doesn't reset pre-highlighting in the selection manager.
        /// </summary>
        public void SetHighlightedTopoElements(IList<IHighlightElement> highlightedElements)
        {
            UnhighlightCurrentHighlighted();
            _highlightedElements = new HashSet<IHighlightElement>();
            foreach (var highlightedElement in highlightedElements)
            {
                HighlightTopoPoint(highlightedElement);
            }
            SetElevationToWindow();
            SetStringNameForElementsInWindow();
        }

        private double? GetElevationValue()
        {
            // Elevations 10.0 and 10.0 give 10.0, 10.0 and 12.0 give null, any element without an
            // elevation gives null, and an empty set gives null; equality follows DoubleComparer.
            var elevations = _highlightedElements.Select(s=>s.GetElevation()).ToList();
            if (elevations.Any(x => x == null)) 
                return null;
            var distinctElevations = elevations.Select(s=>s.Value).Distinct(new DoubleComparer()).ToList();
            if (!distinctElevations.Any()) 
                return null;
            if (distinctElevations.Count == 1)
                return distinctElevations.First();
            return null;
        }

        private void UnhighlightCurrentHighlighted()
        {
            // Only clears each element's highlight and leaves the set unchanged, so callers
            // replace the set right after.
            foreach (var highlightedPoint in _highlightedElements)
            {
                highlightedPoint.Unhighlight();
            }
        }
    }
}
