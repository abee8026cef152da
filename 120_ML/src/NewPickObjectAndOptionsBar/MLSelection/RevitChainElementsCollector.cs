/*
 * Builds and caches, for each picked reference, a list of candidate chains produced by
 * ConnectedElementComparer, where each chain is a list of references. It hands out the element ids
 * of one chain, chosen by a selection level. CalculateNextLevel moves the level to the next
 * candidate of the current collection and wraps back to the first. ResetCurrentSelection returns
 * the level to zero and forgets the current collection. Cache lookups match by element id, so a
 * later pick on the same element reuses the first collection even if LineSelectionState has
 * changed since then.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace ML.NewPickObjectAndOptionsBar.MLSelection
{
    using ML.NewPickObjectAndOptionsBar.Handlers;
    using ML.NewPickObjectAndOptionsBar.MultipleLinesSelection;

    public class RevitChainElementsCollector
    {
        /// <summary>
        /// Keyed by Reference, but GetCachedCollection searches it by ElementId.
        /// </summary>
        private Dictionary<Reference, IList<List<Reference>>> mReferenceCache;
        private int mSelectionLevel;
        private IList<List<Reference>> mCurrentCollection;

        public RevitChainElementsCollector()
        {
            mReferenceCache = new Dictionary<Reference, IList<List<Reference>>>();
            mSelectionLevel = 0;
            mCurrentCollection = null;
        }

        /// <summary>
        /// Example: the level is 2 after cycling, and a new pick yields only 2 variants, so the
        /// level drops to 0 and the first variant is returned.
        /// </summary>
        public IEnumerable<ElementId> FindChainedElements( Reference reference )
        {
            mCurrentCollection = CreateOrGetCachedCollection( reference );

            // The level is kept across different picks, so it wraps to zero when the new
            // collection has fewer variants.
            if (mSelectionLevel >= mCurrentCollection.Count)
            {
                mSelectionLevel = 0;
            }
            var references = mCurrentCollection[mSelectionLevel];
            // Select is lazy, and the caller materialises the result with ToList.
            var chainedIds = references.Select(x => x.ElementId);
            return chainedIds;
        }

        private IList<List<Reference>> CreateNewCollection(Reference reference)
        {
            var connectedElementComparer = new ConnectedElementComparer(ApplicationSettings.LineSelectionState);
            var newCollection = connectedElementComparer.Create(reference);

            mReferenceCache.Add(reference, newCollection);

            return newCollection;
        }

        private IList<List<Reference>> GetCachedCollection(Reference reference)
        {
            // Linear scan of the cache. When no key matches, FirstOrDefault yields the default
            // pair with a null key and a null value.
            var cache = mReferenceCache.FirstOrDefault(x => x.Key.ElementId == reference.ElementId);

            // Equality with the default pair is how "not found" is detected here.
            if (cache.Equals(new KeyValuePair<Reference, IList<List<Reference>>>()))
            {
                return null;
            }

            return cache.Value;
        }

        private IList<List<Reference>> CreateOrGetCachedCollection(Reference reference)
        {
            return GetCachedCollection(reference) ?? CreateNewCollection(reference);
        }

        public void CalculateNextLevel()
        {
            if (mCurrentCollection != null)
            {
                if (mCurrentCollection.Any())
                {
                    // Example with 3 variants: the level steps 0, 1, 2 and then back to 0.
                    mSelectionLevel = (mSelectionLevel >= mCurrentCollection.Count() - 1) ? 0 : mSelectionLevel + 1;
                }
            }
        }

        public void ResetCurrentSelection()
        {
            mSelectionLevel = 0;
            mCurrentCollection = null;
        }
    }
}
