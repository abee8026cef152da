/*
 * Tracks which topography references are highlighted in the Revit view and lets the user cycle a
 * hovered reference through sets of related references before committing a pick. A prehighlight
 * cycle starts with ProcessPrehighlightNextSet, which asks the preselection set manager for the
 * levels of sets for that reference and remembers the hovered element and current level.
 * ProcessHighlightingReferences then turns a single picked reference into the set at that level,
 * applies the requested highlight action to the committed set, and clears the prehighlight state.
 * Init or ResetHighlightedElements must run before other calls, because the collections are null
 * until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.PreselectionSetManagerNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.HighlightElementFactoryNS;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.SelectionManagerNS
{
    internal partial class SelectionManager : ISelectionManager
    {
        public SelectionManager(
            IHighlightElementFactory highlightElementFactory,
            IPreselectionSetManager preselectionSetManager,
            IReferenceComparer referenceComparer)
        {
            _highlightElementFactory = highlightElementFactory;
            _preselectionSetManager = preselectionSetManager;
            _referenceComparer = referenceComparer;
        }

        public IList<Reference> GetHighlighted() { return _highlightedElements.Select(s => s.Reference).ToList(); }

        public IList<IHighlightElement> GetHighlightedElements() { return _highlightedElements.ToList(); }

        /// <summary>
        /// Expands a picked reference into the currently prehighlighted set, but only when it is
        /// the same reference that was hovered and the cycle has moved past level 0. In every other
        /// case the reference is returned alone, so level 0 always means a single item.
        /// </summary>
        public IList<Reference> GetFinListOfReferences(Reference reference)
        {
            if (_preHighlightedElement == null) return new List<Reference> { reference };
            if (!_referenceComparer.Compare(_preHighlightedElement.Reference, reference)) return new List<Reference> { reference };
            if (_prehighlightLevel == 0) return new List<Reference> { reference };
            if (_prehighlightedSet == null) return new List<Reference> { reference };
            // Re-queries the set manager instead of reusing _prehighlightedSet, because that list
            // leaves out elements that were already highlighted.
            return _preselectionSetManager.GetPrehighlightSet(_preHighlightedElement.Reference)[_prehighlightLevel]
                .ToList();
        }

        public void ProcessHighlightingReferences(
            IList<Reference> references,
            HighlightAction highlightAction)
        {
            // Only a single pick is expanded. Lists of several references are used as they are,
            // and an empty list passes straight through to the action.
            if (references.Any() && references.Count == 1)
            {
                references = GetFinListOfReferences(references.First());
            }
            
            switch (highlightAction)
            {
                case HighlightAction.HighlightNew:
                    HighlightNew(references);
                    break;
                case HighlightAction.AddToHighlighted:
                    AddToHighlighted(references);
                    break;
                case HighlightAction.Unhighlight:
                    RemoveFromHighlighted(references);
                    break;
                case HighlightAction.Invert:
                    InvertSelection(references);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(highlightAction), highlightAction, null);
            }
            
            // Runs after the action so that the prehighlight cycle ends with every commit. The
            // next hover then starts again at level 0.
            UnhighlightPreviousSet();
            ResetPrehighlightingElements();
        }

        public void ResetPrehighlightingElements()
        {
            _prehighlightedSet = new List<IHighlightElement>();
            _preHighlightedElement = null;
            _prehighlightLevel = 0;
        }

        /// <summary>
        /// Throws if Init or a reset has not run yet, because _prehighlightedSet starts out null.
        /// </summary>
        public bool IsPrehighlightedSomething() { return _prehighlightedSet.Any(); }

        public IList<IHighlightElement> GetPrehighlightedElements()
        {
            var elements = _prehighlightedSet;
            return elements ?? new List<IHighlightElement>();
        }

        /// <summary>
        /// Wraps each reference and splits the wrappers by their current state before changing
        /// anything. Each element is flipped once: highlighted ones are removed and the others are
        /// added.
        /// </summary>
        private void InvertSelection(IList<Reference> references)
        {
            var allElements = references.Select(s => _highlightElementFactory.Create(s)).ToList();

            var toBeHighlighted = allElements.Where(s => !s.IsHighlighted).ToList();
            var toBeUnhighlighted = allElements.Where(x => x.IsHighlighted).ToList();

            ProcessHighlighted(toBeUnhighlighted);
            ProcessUnhighlighted(toBeHighlighted);
        }

        /// <summary>
        /// Despite its name, this unhighlights the given elements. Element.Unhighlight runs even
        /// when the element is not tracked in _highlightedElements.
        /// </summary>
        private void ProcessHighlighted(IList<IHighlightElement> highlightElements)
        {
            foreach (var element in highlightElements)
            {
                element.Unhighlight();
                // Membership relies on the element type's equality, because these wrappers come
                // from the factory and not from the set itself.
                if (!_highlightedElements.Contains(element)) continue;
                _highlightedElements.Remove(element);
            }
        }

        private void ProcessUnhighlighted(IList<IHighlightElement> unhighlightElements)
        {
            foreach (var element in unhighlightElements)
            {
                element.Highlight();
                _highlightedElements.Add(element);
            }
        }

        /// <summary>
        /// Only wrappers that report IsHighlighted are touched, so unhighlighting a reference that
        /// is not highlighted does nothing.
        /// </summary>
        private void RemoveFromHighlighted(IList<Reference> references)
        {
            var elementsToRemove = references.Select(s => _highlightElementFactory.Create(s));
            foreach (var element in elementsToRemove.Where(x => x.IsHighlighted).ToList())
            {
                element.Unhighlight();
                if (!_highlightedElements.Contains(element)) continue;
                _highlightedElements.Remove(element);
            }
        }

        private void AddToHighlighted(IList<Reference> references)
        {
            // HighlightElements already highlights every element, and this loop only records the
            // ones that are not yet tracked.
            foreach (var element in HighlightElements(references))
            {
                if (_highlightedElements.Contains(element)) continue;
                _highlightedElements.Add(element);
            }
        }

        private void HighlightNew(IList<Reference> references)
        {
            // Clears the visual state of every tracked element before the set is replaced, so
            // nothing stays highlighted without being tracked.
            UnhighlightCurrent();
            IList<IHighlightElement> elementsToHighlight = default;
            elementsToHighlight = HighlightElements(references);
            _highlightedElements = new HashSet<IHighlightElement>(elementsToHighlight);
        }
        
        private void UnhighlightCurrent()
        {
            foreach (var highlightedElement in _highlightedElements)
            {
                highlightedElement.Unhighlight();
            }
        }
        
        /// <summary>
        /// Returns a wrapper for every reference, including ones that were already highlighted.
        /// This lets callers rebuild the tracked set from the full input.
        /// </summary>
        private IList<IHighlightElement> HighlightElements(IList<Reference> references)
        {
            IHighlightElement currentReference;
            var output = new List<IHighlightElement>();
            foreach (var reference in references)
            {
                currentReference = GetOrCreateHighlitingElement(reference);
                output.Add(currentReference);
                if (currentReference.IsHighlighted) continue;
                currentReference.Highlight();
            }
            return output;
        }

        private IHighlightElement GetOrCreateHighlitingElement(Reference reference)
        {
            return _highlightElementFactory.Create(reference);
        }

        /// <summary>
        /// Moves the hovered reference to its next set level and prehighlights the references at
        /// that level. Any earlier prehighlight is removed first.
        /// </summary>
        public void ProcessPrehighlightNextSet(UIDocument uiDocument, Reference reference)
        {
            var prehighlightList = _preselectionSetManager.GetPrehighlightSet(reference);
            var nextLevel = GetNextLevel(prehighlightList.Count);
            _prehighlightLevel = nextLevel;
            _preHighlightedElement = GetOrCreateHighlitingElement(reference);
            // If the set manager returns an empty list, GetNextLevel gives 0, so this index needs
            // at least one level to succeed.
            var referencesList = prehighlightList[nextLevel];
            
            PrehighlightNewSet(referencesList);
        }

        /// <summary>
        /// Works like ResetPrehighlightingElements, but it also calls UnhighlightPreviousSet first.
        /// </summary>
        public void UncheckPreviousSet()
        {
            UnhighlightPreviousSet();
            _prehighlightedSet = new List<IHighlightElement>();
            _preHighlightedElement = null;
            _prehighlightLevel = 0;
        }
        
        public bool CheckCurrent(Reference reference)
        {
            // A null reference, or having no hovered element, counts as not current instead of
            // throwing.
            if (reference == null) return false;
            if (_preHighlightedElement == null) return false;
            return _referenceComparer.Compare(reference, _preHighlightedElement.Reference);
        }

        public void Init()
        {
            _preHighlightedElement = null;
            _prehighlightLevel = 0;
            _highlightedElements = new HashSet<IHighlightElement>();
            _prehighlightedSet = new List<IHighlightElement>();
        }

        /// <summary>
        /// Drops the tracked elements without calling Unhighlight on them, so any highlight still
        /// shown in the view is no longer tracked here.
        /// </summary>
        public void ResetHighlightedElements()
        {
            _highlightedElements = new HashSet<IHighlightElement>();
            _prehighlightedSet = new List<IHighlightElement>();
            _preHighlightedElement = null;
            _prehighlightLevel = 0;
        }

        /// <summary>
        /// Changes only the hovered element, not the level or the set. GetFinListOfReferences can
        /// then match a new reference against the old level.
        /// </summary>
        public void SetPrehighlightElement(Reference reference)
        {
            _preHighlightedElement = GetOrCreateHighlitingElement(reference);
        }

        #region RevitMethods

        /// <summary>
        /// Cycles through the levels. With 3 sets, the level goes 0→1, 1→2, and 2→0, so repeated
        /// calls wrap back to the single-item level.
        /// </summary>
        private int GetNextLevel(int setCount)
        {
            if (_prehighlightLevel < setCount - 1) return _prehighlightLevel + 1;
            return 0;
        }
        
        private void PrehighlightNewSet(List<Reference> referencesToPrehighlight)
        {
            UnhighlightPreviousSet();
            
            _prehighlightedSet = HighlightNewSet(referencesToPrehighlight);
        }

        /// <summary>
        /// Skips references whose elements are already highlighted. The prehighlighted set
        /// therefore holds only the elements that this call actually prehighlighted.
        /// </summary>
        private IList<IHighlightElement> HighlightNewSet(List<Reference> referencesToPrehighlight)
        {
            var output = new List<IHighlightElement>();
            foreach (var reference in referencesToPrehighlight)
            {
                var element = GetOrCreateHighlitingElement(reference);
                if (element.IsHighlighted) continue;
                element.PreHighlight();
                output.Add(element);
            }
            return output;
        }

        #endregion

        private readonly IHighlightElementFactory _highlightElementFactory;
        private readonly IPreselectionSetManager _preselectionSetManager;
        private readonly IReferenceComparer _referenceComparer;
        
        /// <summary>
        /// The committed selection, replaced wholesale by HighlightNew and the reset methods.
        /// </summary>
        private HashSet<IHighlightElement> _highlightedElements;
        private IHighlightElement _preHighlightedElement;
        /// <summary>
        /// The index into the set list for _preHighlightedElement. A value of 0 means no expansion
        /// when the pick is committed.
        /// </summary>
        private int _prehighlightLevel;
        private IList<IHighlightElement> _prehighlightedSet;
    }
}
