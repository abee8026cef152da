/*
 * Tracks which Revit references are highlighted and which are only shown as a preview. An incoming
 * list of references goes through ProcessHighlightingReferences. When the list holds a single
 * reference, that method may first expand it into the preview set at the current level. It then
 * applies one of four HighlightAction modes to the set of highlighted elements and clears the
 * preview. ProcessPrehighlightNextSet steps a level index through the sets the preselection
 * manager returns for a reference and previews the chosen set. Init or ResetHighlightedElements
 * must run before any highlighting method, because the highlighted set is created only there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.HighlightElementFactoryNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.PreselectionSetManagerNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.SelectionManagerNS
{
    internal partial class SelectionManager : ISelectionManager
    {
        private readonly IHighlightElementFactory _highlightElementFactory;
        private readonly IPreselectionSetManager _preselectionSetManager;
        private readonly IReferenceComparer _referenceComparer;
        /// <summary>
        /// Elements this manager has highlighted; null until Init or ResetHighlightedElements runs.
        /// Contains and Remove depend on how IHighlightElement defines equality, because each
        /// element checked against this set comes from a separate factory call.
        /// </summary>
        private HashSet<IHighlightElement> _highlightedElements;
        /// <summary>
        /// Element whose preview sets are being cycled; GetFinListOfReferences and CheckCurrent
        /// compare incoming references against its Reference.
        /// </summary>
        private IHighlightElement _preHighlightedElement;
        /// <summary>
        /// Index into the list of sets returned by GetPrehighlightSet; GetFinListOfReferences
        /// treats 0 as no expansion.
        /// </summary>
        private int _prehighlightLevel;

        /// <summary>
        /// Elements currently shown only as a preview; HighlightNewSet adds just those that were
        /// not highlighted at the time.
        /// </summary>
        private IList<IHighlightElement> _prehighlightedSet;

        public SelectionManager(IHighlightElementFactory highlightElementFactory,
            IPreselectionSetManager preselectionSetManager,
            IReferenceComparer referenceComparer)
        {
            _highlightElementFactory = highlightElementFactory;
            _referenceComparer = referenceComparer;
            _preselectionSetManager = preselectionSetManager;
        }

        public IList<Reference> GetHighlighted()
        {
            return _highlightedElements.Select(s => s.Reference).ToList();
        }

        public IList<IHighlightElement> GetHighlightedElements()
        {
            return _highlightedElements.ToList();
        }


        /// <summary>
        /// Returns the references a single pick stands for. It returns the whole set at the current
        /// level only when all of these hold: the reference matches the previewed element, the
        /// level is above 0 and a preview list exists. That set is fetched again from the
        /// preselection manager; in every other case the reference alone is returned. Example:
        /// level 2 on the previewed element returns GetPrehighlightSet(...)[2].
        /// </summary>
        public IList<Reference> GetFinListOfReferences(Reference reference)
        {
            if (_preHighlightedElement == null) return new List<Reference> { reference };

            if (!_referenceComparer.Compare(_preHighlightedElement.Reference, reference)) return new List<Reference> { reference };

            if (_prehighlightLevel == 0) return new List<Reference> { reference };

            if (_prehighlightedSet == null) return new List<Reference> { reference };

            return _preselectionSetManager.GetPrehighlightSet(_preHighlightedElement.Reference)[_prehighlightLevel].ToList();
        }

        public void ProcessHighlightingReferences(IList<Reference> references, HighlightAction highlightAction)
        {
            // Expansion applies only to a single reference; lists of two or more pass through as
            // given.
            if (references.Any() && references.Count == 1) references = GetFinListOfReferences(references.First());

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
                default: throw new ArgumentOutOfRangeException(nameof(highlightAction), highlightAction, null);
            }

            // After the action, preview elements left unhighlighted lose their preview. All
            // preview state is then cleared, so the next cycle starts again from level 0.
            UnhighlightPreviousSet();
            ResetPrehighlightingElements();
        }

        public void ResetPrehighlightingElements()
        {
            _prehighlightedSet = new List<IHighlightElement>();
            _prehighlightLevel = 0;
            _preHighlightedElement = null;
        }

        public bool IsPrehighlightedSomething()
        {
            // Relies on Init or a reset having created the list; returns false when the list is
            // empty.
            return _prehighlightedSet.Any();
        }

        public IList<IHighlightElement> GetPrehighlightedElements()
        {
            // Falls back to an empty list when no preview list has been created yet.
            return _prehighlightedSet ?? new List<IHighlightElement>();
        }

        private void InvertSelection(IList<Reference> references)
        {
            // Both groups are split by IsHighlighted before either is processed, so elements
            // toggled in the first group are never toggled back by the second.
            var allHighlightedElements = references.Select(s => _highlightElementFactory.Create(s)).ToList();
            var processedHighlighted = allHighlightedElements.Where(x => x.IsHighlighted == true).ToList();
            var processedUnhighlighted = allHighlightedElements.Where(x => x.IsHighlighted == false).ToList();

            ProcessHighlighted(processedHighlighted);
            ProcessUnhighlighted(processedUnhighlighted);
        }

        private void ProcessHighlighted(IList<IHighlightElement> highlightElements)
        {
            foreach (var highlightElement in highlightElements)
            {
                highlightElement.Unhighlight();
                if (!_highlightedElements.Contains(highlightElement)) continue;
                _highlightedElements.Remove(highlightElement);
            }
        }

        private void ProcessUnhighlighted(IList<IHighlightElement> unhighlightElements)
        {
            foreach (var unhighriglightElement in unhighlightElements)
            {
                unhighriglightElement.Highlight();
                _highlightedElements.Add(unhighriglightElement);
            }
        }

        /// <summary>
        /// Only elements that are already highlighted are touched; ToList evaluates the filter for
        /// every element before any of them is unhighlighted.
        /// </summary>
        private void RemoveFromHighlighted(IList<Reference> references)
        {
            var kk = references.Select(s => _highlightElementFactory.Create(s));

            foreach (var highlightElement in kk.Where(x => x.IsHighlighted).ToList())
            {
                highlightElement.Unhighlight();
                if (!_highlightedElements.Contains(highlightElement)) continue;
                _highlightedElements.Remove(highlightElement);
            }
        }

        private void AddToHighlighted(IList<Reference> references)
        {
            // HighlightElements returns only the elements it newly highlighted, so elements that
            // were already lit are not added to the set here.
            foreach (var highlightElement in HighlightElements(references))
                if (!_highlightedElements.Contains(highlightElement))
                    _highlightedElements.Add(highlightElement);
        }

        /// <summary>
        /// The old set loses its visible highlight first, so HighlightElements sees those elements
        /// as unhighlighted and can include them again; the set is then replaced, not merged.
        /// </summary>
        private void HighlightNew(IList<Reference> references)
        {
            UnhighlightCurrent();
            var referencesToHighlight = HighlightElements(references);
            _highlightedElements = new HashSet<IHighlightElement>(referencesToHighlight);
        }

        private void UnhighlightCurrent()
        {
            using var highlightedEnumerator = _highlightedElements.GetEnumerator();
            while (highlightedEnumerator.MoveNext()) highlightedEnumerator.Current.Unhighlight();
        }

        /// <summary>
        /// Highlights each reference that is not already highlighted and returns just those, in
        /// input order; already highlighted ones are left out of the result.
        /// </summary>
        private IList<IHighlightElement> HighlightElements(IList<Reference> references)
        {
            IHighlightElement currentElement;
            var referencesForHighlighting = new List<IHighlightElement>();

            using var enumerator = references.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var currentReference = enumerator.Current;
                currentElement = GetOrCreateHighlitingElement(currentReference);
                if (currentElement.IsHighlighted) continue;
                referencesForHighlighting.Add(currentElement);
                currentElement.Highlight();
            }

            return referencesForHighlighting;
        }

        private IHighlightElement GetOrCreateHighlitingElement(Reference reference)
        {
            return _highlightElementFactory.Create(reference);
        }

        /// <summary>
        /// Advances the preview to the next set for this reference. The next level is computed from
        /// the stored level before that level is overwritten, and PrehighlightNewSet removes the
        /// old preview before drawing the new one.
        /// </summary>
        public void ProcessPrehighlightNextSet(UIDocument uiDocument, Reference reference)
        {
            var prehighlightSets = _preselectionSetManager.GetPrehighlightSet(reference);
            var nextLevel = GetNextLevel(prehighlightSets.Count);
            _preHighlightedElement = GetOrCreateHighlitingElement(reference);

            var prehighlightElements = prehighlightSets[nextLevel];
            PrehighlightNewSet(prehighlightElements);
            _prehighlightLevel = nextLevel;
        }

        /// <summary>
        /// Unlike ResetPrehighlightingElements, this also removes the preview drawing before
        /// clearing the state.
        /// </summary>
        public void UncheckPreviousSet()
        {
            UnhighlightPreviousSet();
            _preHighlightedElement = null;
            _prehighlightedSet = new List<IHighlightElement>();
            _prehighlightLevel = 0;
        }

        /// <summary>
        /// True only when the reference and a previewed element both exist and the comparer treats
        /// them as the same.
        /// </summary>
        public bool CheckCurrent(Reference reference)
        {
            if (reference == null) return false;
            if (_preHighlightedElement == null) return false;
            return _referenceComparer.Compare(reference, _preHighlightedElement.Reference);
        }

        public void Init()
        {
            _preHighlightedElement = null;
            _highlightedElements = new HashSet<IHighlightElement>();
            _prehighlightLevel = 0;
            _prehighlightedSet = new List<IHighlightElement>();
        }

        /// <summary>
        /// Drops tracking of highlighted elements without calling Unhighlight on them, unlike
        /// HighlightNew.
        /// </summary>
        public void ResetHighlightedElements()
        {
            _highlightedElements = new HashSet<IHighlightElement>();
            _prehighlightedSet = new List<IHighlightElement>();
            _prehighlightLevel = 0;
            _preHighlightedElement = null;
        }

        /// <summary>
        /// Sets the previewed element while keeping the current level and preview list.
        /// </summary>
        public void SetPrehighlightElement(Reference reference)
        {
            _preHighlightedElement = GetOrCreateHighlitingElement(reference);
        }

        /// <summary>
        /// Wraps around: with 3 sets, level 0 gives 1, level 1 gives 2 and level 2 gives 0; with
        /// one set it gives 0.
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
        /// The preview set holds only elements that were not highlighted when it was shown; those
        /// still not highlighted lose their prehighlight.
        /// </summary>
        private void UnhighlightPreviousSet()
        {
            if (_prehighlightedSet == null) return;
            foreach (var element in _prehighlightedSet.Where(x => !x.IsHighlighted))
                element.RemovePreHighlight();
        }

        /// <summary>
        /// Elements already highlighted get no PreHighlight call and are left out of the returned
        /// preview list.
        /// </summary>
        private IList<IHighlightElement> HighlightNewSet(List<Reference> referencesToPrehighlight)
        {
            var result = new List<IHighlightElement>();

            foreach (var highlitRefrence in referencesToPrehighlight)
            {
                var highlitingRefrence = GetOrCreateHighlitingElement(highlitRefrence);
                if (highlitingRefrence.IsHighlighted) continue;
                highlitingRefrence.PreHighlight();
                result.Add(highlitingRefrence);
            }

            return result;
        }
    }
}
