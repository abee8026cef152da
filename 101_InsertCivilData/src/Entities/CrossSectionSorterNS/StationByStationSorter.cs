/*
 * Groups cross sections into chains by sweeping the stations in order and carrying the open chains
 * from the previous station. At each station, every section extends the open chain whose last
 * member it matches under EqualCrossSection and whose offset at the previous station is closest to
 * its own; an unmatched section starts a new single-section chain. Chains not extended at a
 * station are closed: those longer than one go to the result and single-section ones are dropped.
 * At the last station, all open chains, singles included, are added.
 */
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using System.Collections.Generic;
using System.Linq;

namespace InsertCivilData.Entities.CrossSectionSorterNS
{
    internal class StationByStationSorter : ICrossSectionSorter
    {
        public StationByStationSorter()
        {
        }

        public IList<IList<RoadwayCrossSection>> Sort(Alignment alignment)
        {
            var result = new List<IList<RoadwayCrossSection>>();
            // Holds the open chains carried over from the previous station.
            var crossSectionBlock = new List<List<RoadwayCrossSection>>();

            var allCrossSections = CollectAllCurveLoops(alignment);
            if (!allCrossSections.Any())
                return result;

            for (int i=0;i<alignment.Stations.Count;i++)
            {
                var curStationSet = alignment.Stations[i];
                var hashedStack = new HashedStack<RoadwayCrossSection>(curStationSet.CrossSectionsForSolidCreation);
                var curCrossSectionBlock = new List<List<RoadwayCrossSection>>();

                // This is null at the first station, but the carried block is then empty, so
                // GetSetFromPrev never reads it.
                var prevStationSet = i == 0 ? null : alignment.Stations[i - 1];
                var inserted = new List<List<RoadwayCrossSection>>();
                while (hashedStack.Any())
                {
                    var currentSection = hashedStack.GetFirstItem();
                    double distToCurrentStation = currentSection.Center.DistanceTo(curStationSet.StaPoint);

                    // For example, a section 3.0 from its station prefers a matching chain whose
                    // last member was 3.1 from the previous station over one at 5.0.
                    var setFromPrev = GetSetFromPrev(currentSection, crossSectionBlock, distToCurrentStation, prevStationSet);
                    if (setFromPrev == null)
                    {
                        // New chains wait in inserted and are appended after the extended chains.
                        inserted.Add(new List<RoadwayCrossSection> { currentSection });
                        continue;
                    }
                    setFromPrev.Add(currentSection);
                    curCrossSectionBlock.Add(setFromPrev);
                    // Removing the claimed chain means no later section at this station can extend
                    // it, so each chain grows by at most one section per station.
                    crossSectionBlock.Remove(setFromPrev);
                }
                curCrossSectionBlock.AddRange(inserted);
                // Whatever is left was not extended here; single-section leftovers are discarded.
                var elementsFromPrev = crossSectionBlock.Where(x => x.Count > 1).ToList();
                result.AddRange(elementsFromPrev);
                crossSectionBlock = curCrossSectionBlock;
                // Nothing follows the last station, so every open chain is flushed, including
                // single-section ones.
                if (i == alignment.Stations.Count-1)
                    result.AddRange(curCrossSectionBlock);
            }

            return result;
        }

        private List<RoadwayCrossSection> GetSetFromPrev(RoadwayCrossSection currentSection,
            List<List<RoadwayCrossSection>> prevSet, double distToCurrentStation, AlignmentStation prevStation)
        {
            return prevSet.Where(x => GetSimilarLastCrossSection(currentSection, x))
                .OrderBy(x => DistanceBetweenLastSection(x, distToCurrentStation, prevStation))
                .FirstOrDefault();
        }

        private double DistanceBetweenLastSection(List<RoadwayCrossSection> crossSections,
            double distToCurrentStation, AlignmentStation prevStation)
        {
            // Empty chains rank last.
            if (!crossSections.Any())
                return double.MaxValue;

            return System.Math.Abs(crossSections.Last().Center.DistanceTo(prevStation.StaPoint) - distToCurrentStation);
        }

        private bool GetSimilarLastCrossSection(RoadwayCrossSection currentSection, List<RoadwayCrossSection> crossSections)
        {
            // Empty chains never match.
            if (!crossSections.Any())
                return false;
            return currentSection.EqualCrossSection(crossSections.Last());
        }

        /// <summary>
        /// This is only used to return early when the alignment holds no sections.
        /// </summary>
        private IList<RoadwayCrossSection> CollectAllCurveLoops(Alignment alignment)
        {
            return alignment.Stations.SelectMany(s => s.CrossSectionsForSolidCreation).ToList();
        }
    }
}
