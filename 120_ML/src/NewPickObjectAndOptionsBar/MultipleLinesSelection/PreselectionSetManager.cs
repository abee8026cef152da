/*
 * Caches prehighlight sets per picked reference. GetPrehighlightSet first looks for a stored key
 * that ReferenceComparer judges equal and, only if none matches, builds the set with
 * ConnectedElementComparer and stores it. Init replaces the cache with an empty one and must run
 * before the first lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ML.NewPickObjectAndOptionsBar.Handlers;

namespace ML.NewPickObjectAndOptionsBar.MultipleLinesSelection
{
    public class PreselectionSetManager
    {
        public PreselectionSetManager(ReferenceComparer referenceComparer)
        {
            _referenceComparer = referenceComparer;
        }

        public void Init()
        {
            _prehighlightSets = new Dictionary<Reference, IList<List<Reference>>>();
        }

        public IList<List<Reference>> GetPrehighlightSet(Reference reference)
        {
            var prehighlightSet = GetPrehighlightSetInner(reference);
            return prehighlightSet;
        }

        private IList<List<Reference>> GetPrehighlightSetInner(Reference reference)
        {
            var searchedValue = Search(reference) ?? Add(reference);
            return searchedValue;
        }

        private IList<List<Reference>> Add(Reference reference)
        {
            var comparer = new ConnectedElementComparer(ApplicationSettings.LineSelectionState);
            var added = comparer.Create(reference);
            _prehighlightSets.Add(reference, added);
            var prehighlightSet = added;
            return prehighlightSet;
        }

        private IList<List<Reference>> Search(Reference reference)
        {
            // Every key is scanned with ReferenceComparer instead of dictionary hashing, so two
            // distinct Reference objects for the same element hit one entry. When nothing matches,
            // FirstOrDefault yields the default pair, null is returned, and
            // GetPrehighlightSetInner falls through to Add.
            var searched = _prehighlightSets.FirstOrDefault(pair => _referenceComparer.Compare(pair.Key, reference));
            var searchedValue = searched.Equals(default(KeyValuePair<Reference, IList<List<Reference>>>)) ? null : searched.Value;
            return searchedValue;
        }

        private Dictionary<Reference, IList<List<Reference>>> _prehighlightSets;
        private ReferenceComparer _referenceComparer;
    }
} 
