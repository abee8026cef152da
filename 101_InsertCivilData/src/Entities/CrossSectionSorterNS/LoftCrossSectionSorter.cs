/*
 * Groups an alignment's cross sections into chains that run through consecutive stations. Sort
 * seeds a chain with an arbitrary unused section. CollectSetForElement walks forward one station
 * at a time, picking the unused EqualCrossSection match whose offset from its station point is
 * closest to the previous member's offset. The chain's members are then removed from the shared
 * HashedStack, so each section lands in one chain. A chain stops at the last station or at the
 * first station with no match.
 */
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using System.Collections.Generic;
using System.Linq;

namespace InsertCivilData.Entities.CrossSectionSorterNS
{
    internal class LoftCrossSectionSorter : ICrossSectionSorter
    {
        public LoftCrossSectionSorter()
        {
        }

        public IList<IList<RoadwayCrossSection>> Sort(Alignment alignment)
        {
            var result = new List<IList<RoadwayCrossSection>>();

            var curveLoops = CollectAllCurveLoops(alignment);
            // With no sections at all, an empty list is returned.
            if (!curveLoops.Any())
                return result;

            var hashSet = new HashedStack<RoadwayCrossSection>(curveLoops);

            while (hashSet.Any())
            {
                var firstCrossSection = hashSet.GetFirstItem();

                var setToFind = CollectSetForElement(firstCrossSection, hashSet, alignment);
                hashSet.Remove(setToFind);
                result.Add(setToFind.ToList());
            }

            return result;
        }

        private IList<RoadwayCrossSection> CollectSetForElement(RoadwayCrossSection firstCrossSection
                                                      , HashedStack<RoadwayCrossSection> setToFind, Alignment alignment)
        {
            var resultSet = new List<RoadwayCrossSection> { firstCrossSection };
            var currentSection = firstCrossSection;
            // StationNumber is used as an index into alignment.Stations, so the walk moves
            // strictly forward.
            var nextStationNumber = firstCrossSection.StationNumber + 1;

            while (true)
            {
                if (currentSection == null)
                    return resultSet;
                // Stops once the next index would be past the last station.
                if (nextStationNumber > alignment.Stations.Count - 1)
                    return resultSet;
                var currentStation = alignment.Stations[currentSection.StationNumber];
                // This lateral offset identifies the section's position across the road. For
                // example, if the current section is 3.0 from its station and the candidates are
                // 2.9 and 6.0 from theirs, the differences are 0.1 and 3.0, so the 2.9 candidate
                // wins.
                double distToCurrentStation = currentSection.Center.DistanceTo(currentStation.StaPoint);
                var nextStation = alignment.Stations[nextStationNumber];

                // Filtering with setToFind.Contains skips sections already claimed by earlier
                // chains or taken as seeds.
                currentSection = nextStation.CrossSectionsForSolidCreation.Where(setToFind.Contains).ToList()
                    .Where(currentSection.EqualCrossSection)
                    .OrderBy(s => System.Math.Abs(s.Center.DistanceTo(nextStation.StaPoint) - distToCurrentStation))
                    .FirstOrDefault();

                if (currentSection == null)
                    return resultSet;
                resultSet.Add(currentSection);
                nextStationNumber = currentSection.StationNumber + 1;

            }
        }

        private IList<RoadwayCrossSection> CollectAllCurveLoops(Alignment alignment)
        {
            return alignment.Stations.SelectMany(s => s.CrossSectionsForSolidCreation).ToList();
        }
    }
}
