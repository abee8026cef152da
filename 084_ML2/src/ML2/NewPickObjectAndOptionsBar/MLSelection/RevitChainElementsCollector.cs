/*
 * Builds and caches, per reference, a list of alternative chains ("levels") of connected
 * references, and exposes one level at a time as element ids. FindChainedElements looks up or
 * builds the levels and returns the one at levelIndex. CalculateNextLevel cycles that index, and
 * ResetCurrentSelection sets it back to zero and drops the current levels. The cache is never
 * cleared, so each reference's chains are built once, using the line selection state in force at
 * that moment.
 */
namespace ML2.NewPickObjectAndOptionsBar.MLSelection
{
    using Autodesk.Revit.DB;
    using ML2.NewPickObjectAndOptionsBar.Handlers;
    using ML2.NewPickObjectAndOptionsBar.MultipleLinesSelection;
    using System.Collections.Generic;
    using System.Linq;

    public class RevitChainElementsCollector
    {
        /// <summary>
        /// Keys are matched with Reference.EqualTo by a linear scan, not by dictionary hashing.
        /// </summary>
        private Dictionary<Reference, IList<List<Reference>>> cache;
        private int levelIndex;
        private IList<List<Reference>> currentLevels;

        public RevitChainElementsCollector()
        {
            this.cache = new Dictionary<Reference, IList<List<Reference>>>();
            this.levelIndex = 0;
            this.currentLevels = (IList<List<Reference>>)null;
        }

        public IEnumerable<ElementId> FindChainedElements(Reference reference)
        {
            this.currentLevels = this.GetChains(reference);
            // levelIndex is kept when the reference changes, so it wraps to zero when the new
            // reference has fewer levels. An empty chain list makes this throw.
            if (this.levelIndex >= this.currentLevels.Count)
                this.levelIndex = 0;
            // The ids are produced lazily from the chosen level.
            return this.currentLevels[this.levelIndex].Select<Reference, ElementId>((System.Func<Reference, ElementId>) (rf => rf.ElementId));
        }

        private IList<List<Reference>> CreateChains(Reference reference)
        {
            // Uses the current LineSelectionState. Later changes to that state do not affect
            // chains already cached.
            IList<List<Reference>> list = new ConnectedElementComparer(ApplicationSettings.LineSelectionState).Create(reference);
            this.cache.Add(reference, list);
            return list;
        }

        private IList<List<Reference>> FindCachedChains(Reference reference)
        {
            KeyValuePair<Reference, IList<List<Reference>>> keyValuePair = this.cache.FirstOrDefault<KeyValuePair<Reference, IList<List<Reference>>>>((System.Func<KeyValuePair<Reference, IList<List<Reference>>>, bool>) (kvp => kvp.Key.EqualTo(reference)));
            // A default pair means no key matched, so null is returned and GetChains builds new
            // chains.
            return keyValuePair.Equals(new KeyValuePair<Reference, IList<List<Reference>>>()) ? (IList<List<Reference>>) null : keyValuePair.Value;
        }

        private IList<List<Reference>> GetChains(Reference reference) => this.FindCachedChains(reference) ?? this.CreateChains(reference);

        public void CalculateNextLevel()
        {
            if (this.currentLevels == null || !((IEnumerable<List<Reference>>)this.currentLevels).Any<List<Reference>>())
                return;
            // Cycles through the levels. With three levels the index goes 0, 1, 2, then back to 0;
            // with no levels it stays unchanged.
            this.levelIndex = this.levelIndex >= this.currentLevels.Count - 1 ? 0 : this.levelIndex + 1;
        }

        public void ResetCurrentSelection()
        {
            this.levelIndex = 0;
            this.currentLevels = (IList<List<Reference>>) null;
        }
    }
}
