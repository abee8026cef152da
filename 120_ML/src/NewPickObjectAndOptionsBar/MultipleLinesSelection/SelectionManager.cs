/*
 * Tracks which model references are selected (highlighted) and which are pre-highlighted while the
 * user hovers, and lets repeated hover calls cycle through alternative sets of references.
 * ProcessPrehighlightNextSet asks PreselectionSetManager for the candidate sets, advances
 * selectedSetIndex and pre-highlights the chosen set. ProcessHighlightingReferences then makes
 * that set, or the given references, the new selection and clears the cycling state. Every
 * HighlightElement comes from HighlightedElementFactory, and elements that are already highlighted
 * are left alone when pre-highlights are added or cleared. Init must run before the getters,
 * because highlightedElements is null until then.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace ML.NewPickObjectAndOptionsBar.MultipleLinesSelection
{

    public class SelectionManager
    {
        private readonly HighlightedElementFactory highlightElementFactory;
        private readonly PreselectionSetManager preselectionSetManager;
        private readonly ReferenceComparer referenceComparer;

        /// <summary>
        /// Current selection. HighlightReferencesNew replaces it as a whole, and it stays null
        /// until Init runs.
        /// </summary>
        private HashSet<HighlightElement> highlightedElements;
        private Reference lastPickedReference;
        /// <summary>
        /// Element under the cursor whose candidate sets are being cycled. CheckCurrent and
        /// GetPrehighlightReferencesSet compare incoming references against it.
        /// </summary>
        private HighlightElement prehighlightedElement;
        /// <summary>
        /// Index of the currently pre-highlighted set in the list from PreselectionSetManager. 0
        /// means cycling has not moved yet.
        /// </summary>
        private int selectedSetIndex;
        /// <summary>
        /// Elements drawn as pre-highlighted for the current set. Elements that were already
        /// highlighted when the set was shown are left out.
        /// </summary>
        private IList<HighlightElement> preHighlightedElements;

        public SelectionManager(
            HighlightedElementFactory highlightElementFactory,
            PreselectionSetManager preselectionSetManager,
            ReferenceComparer referenceComparer)
        {
            this.highlightElementFactory = highlightElementFactory;
            // The factory is initialised once here, before any Create call.
            this.highlightElementFactory.Init();

            this.preselectionSetManager = preselectionSetManager;

            this.referenceComparer = referenceComparer;
        }

        public IList<Reference> GetHighlighted()
        {
            return highlightedElements.Select(p => p.Reference).ToList();
        }
        public IList<Reference> GetPreHighlighted()
        {
            return preHighlightedElements.Select(p => p.Reference).ToList();
        }
        public IList<HighlightElement> GetHighlightedElements()
        {
            return highlightedElements.ToList();
        }
        /// <summary>
        /// Resets the tracking state without changing what is drawn. Call it before the first
        /// Process call so highlightedElements is not null.
        /// </summary>
        public void Init()
        {
            prehighlightedElement = null;
            highlightedElements = new HashSet<HighlightElement>();
            selectedSetIndex = 0;
            preHighlightedElements = new List<HighlightElement>();
        }

        /// <summary>
        /// A single pick expands to the saved pre-highlighted set only when it matches the hovered
        /// element and cycling has moved past index 0. Otherwise the reference is returned on its
        /// own. Example: hover, cycle once (index 1), then pick the same element, and every
        /// reference of set 1 is returned.
        /// </summary>
        private IList<Reference> GetPrehighlightReferencesSet(Reference reference)
        {
            //If first pre-highlight or differebt reference
            if (prehighlightedElement == null || !referenceComparer.Compare(prehighlightedElement.Reference, reference))
            {
                return new List<Reference> { reference };
            }
            //If first pre-hightlight saved set
            if (selectedSetIndex == 0)
            {
                return new List<Reference> { reference };
            }
            //If we haven't saved set yet
            if (preHighlightedElements == null)
            {
                return new List<Reference> { reference };
            }
            //return saved references
            return preHighlightedElements.Select(p => p.Reference).ToList();

        }

        /// <summary>
        /// Makes the references the whole selection, or the expanded set for a lone pick. It then
        /// drops pre-highlights that are not selected and resets the index, so the next hover cycle
        /// starts again from 0. An empty list clears the selection.
        /// </summary>
        public void ProcessHighlightingReferences(IList<Reference> references, HighlightAction highlightAction)
        {
            //If chain-highlight only
            if (references.Any() && references.Count == 1)
            {
                //Chain highlight
                references = GetPrehighlightReferencesSet(references.First());
            }


            HighlightReferencesNew(references);
            UnhighlightPreSelectedElements();
            preHighlightedElements = new List<HighlightElement>();
            selectedSetIndex = 0;
        }

        private void HighlightReferences(IList<Reference> references)
        {
            var highlightedElementsCurrent = references.Select(Select).ToList();
            var highlightedElementsCurrentPreselected = highlightedElementsCurrent.Where(p => p.IsHighlighted).ToList();
            var highlightedElementsCurrentNonSelected = highlightedElementsCurrent.Where(p => !p.IsHighlighted).ToList();
            Highlight(highlightedElementsCurrentNonSelected);
            Unhighlight(highlightedElementsCurrentPreselected);
        }

        private void Unhighlight(IList<HighlightElement> items)
        {
            foreach (var he in items)
            {
                he.Unhighlight();
                if (highlightedElements.Contains(he))
                {
                    highlightedElements.Remove(he);
                }
            }
        }

        private void Highlight(IList<HighlightElement> items)
        {
            foreach (var he in items)
            {
                he.Highlight();
                highlightedElements.Add(he);
            }
        }

        private void Highlight(IList<Reference> items)
        {
            var highlightedElementsCurrent = items.Select(Create).Where(p => !p.IsHighlighted).ToList();
            foreach (var he in highlightedElementsCurrent)
            {
                he.Unhighlight();
                if (highlightedElements.Contains(he))
                {
                    highlightedElements.Remove(he);
                }
            }
        }
        private void Unhighlight(IList<Reference> items)
        {
            var highlightElements = replaceSelection(items);
            foreach (var he in highlightElements)
            {
                if (highlightedElements.Contains(he)) { continue; }

                highlightedElements.Add(he);
            }
        }

        /// <summary>
        /// Replaces the selection instead of merging into it: the old selection is unhighlighted
        /// before the new references are highlighted and stored.
        /// </summary>
        private void HighlightReferencesNew(IList<Reference> references)
        {
            UnhighlightAll();
            var highlightElements = replaceSelection(references);
            highlightedElements = new HashSet<HighlightElement>(highlightElements);
        }

        private void UnhighlightAll()
        {
            foreach (var highlighted in highlightedElements)
            {
                highlighted.Unhighlight();
            }
        }

        /// <summary>
        /// Creates one element per reference and highlights only those not already highlighted. It
        /// returns all of them, so the new selection also includes elements that were highlighted
        /// before.
        /// </summary>
        private IList<HighlightElement> replaceSelection(IList<Reference> references)
        {
            var elements = new List<HighlightElement>();
            foreach (var reference in references)
            {
                var highlightElement = Create(reference);
                elements.Add(highlightElement);
                if (highlightElement.IsHighlighted)
                {
                    continue;
                }
                highlightElement.Highlight();
            }
            return elements;
        }

        private HighlightElement Create(Reference reference)
        {
            var highligtedElement = highlightElementFactory.Create(reference);
            return highligtedElement;
        }

        /// <summary>
        /// Called on repeated hover over a reference. It fetches the reference's candidate sets,
        /// moves to the next index, clears the previous set's pre-highlights and pre-highlights the
        /// new set.
        /// </summary>
        public void ProcessPrehighlightNextSet(UIDocument uiDocument, Reference reference)
        {

            var highlightSet = preselectionSetManager.GetPrehighlightSet(reference);

            var targetIndex = GetTargetPreHighlightIndex(highlightSet.Count);
            var targetSet = highlightSet[targetIndex];

            selectedSetIndex = targetIndex;
            prehighlightedElement = Create(reference);

            PrehighlightReferencesPermanentlyEnoughSelection(targetSet);
        }

        /// <summary>
        /// Clears the visible pre-highlights and forgets the hovered element.
        /// ResetHighlightedElements, by contrast, only drops the tracking state.
        /// </summary>
        public void UncheckPreviousSet()
        {
            UnhighlightPreSelectedElements();
            selectedSetIndex = 0;
            preHighlightedElements = new List<HighlightElement>();
            prehighlightedElement = null;
        }

        /// <summary>
        /// True only when both references exist and the comparer treats them as the same element.
        /// </summary>
        public bool CheckCurrent(Reference reference)
        {
            if (reference is null) return false;
            if (prehighlightedElement is null) return false;
            return referenceComparer.Compare(reference, prehighlightedElement.Reference);
        }

        /// <summary>
        /// Drops all tracking without unhighlighting anything that is drawn, so the highlights stay
        /// on screen but are no longer tracked.
        /// </summary>
        public void ResetHighlightedElements()
        {
            highlightedElements = new HashSet<HighlightElement>();
            preHighlightedElements = new List<HighlightElement>();
            selectedSetIndex = 0;
            prehighlightedElement = null;
        }

        public void SetPrehighlightElement(Reference reference)
        {
            prehighlightedElement = Create(reference);
        }

        /// <summary>
        /// Cycles forward and wraps around. With 3 sets the index goes 0→1, 1→2, 2→0, and with one
        /// set it stays at 0. Since the index starts at 0, the first call shows set 1 whenever
        /// there are two or more sets.
        /// </summary>
        private int GetTargetPreHighlightIndex(int count)
        {
            return selectedSetIndex >= (count - 1) ? 0 : selectedSetIndex + 1;
        }

        private void PrehighlightReferencesPermanentlyEnoughSelection(List<Reference> references)
        {
            UnhighlightPreSelectedElements();
            preHighlightedElements = PrehighlightReferencesPermanently(references);
        }

        private void UnhighlightPreSelectedElements()
        {
            // Returns when the list is null or empty. A null list makes the whole condition null,
            // which ?? turns into true.
            if (!preHighlightedElements?.Any() ?? true) return;
            foreach (var item in preHighlightedElements)
            {
                if (item.IsHighlighted) continue; //Always leave highlighted elements
                item.Unhighlight(); //but unhighlight non-selected pre-selected elements
            }
        }

        /// <summary>
        /// Already highlighted references are skipped and left out of the result, so clearing the
        /// pre-highlights later never unhighlights them.
        /// </summary>
        private IList<HighlightElement> PrehighlightReferencesPermanently(List<Reference> references)
        {
            var highlightedElements = new List<HighlightElement>();
            foreach (var reference in references)
            {
                var highlightedElement = Create(reference);
                if (highlightedElement.IsHighlighted) continue; //Always leave highlighted elements
                highlightedElement.PreHighlight();
                highlightedElements.Add(highlightedElement);
            }
            return highlightedElements;
        }

        public void SetLastPickedReference(Reference lastReference)
        {
            this.lastPickedReference = lastReference;
        }

        public Reference GetLastPickedReference()
        {
            return lastPickedReference;
        }

        private HighlightElement CreateExperimental(Reference reference)
        {
            var htElement = highlightElementFactory.Create(reference);
            return htElement;
        }

        private HighlightElement Select(Reference reference)
        {
            var htElement = highlightElementFactory.Create(reference);
            return htElement;
        }
    }
}
