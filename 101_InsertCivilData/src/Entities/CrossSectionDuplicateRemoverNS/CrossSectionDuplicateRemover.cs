/*
 * Reduces a list of roadway cross sections to those not contained in another one. Two sections are
 * compared only when they share a side or either has Side.None. A newcomer already contained by a
 * kept section is dropped. Otherwise it replaces every kept section it contains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using InsertCivilData.Common;

namespace InsertCivilData.Entities.CrossSectionDuplicateRemoverNS
{
    internal class CrossSectionDuplicateRemover : ICrossSectionDuplicateRemover
    {
        public CrossSectionDuplicateRemover() { }
        public IList<RoadwayCrossSection> RemoveDuplicated(IList<RoadwayCrossSection> crossSections)
        {
            List<RoadwayCrossSection> notDublicatedCrossSections = new List<RoadwayCrossSection>();
            // Building a stack from the list pops the last item first, so the input is processed
            // in reverse order.
            Stack<RoadwayCrossSection> crossSectionsStack = new Stack<RoadwayCrossSection>(crossSections);
            while (crossSectionsStack.Any())
            {
                var crossSection = crossSectionsStack.Pop();
                // Side.None on either section makes it comparable with any side. Left and Right
                // sections never affect each other.
                var similarCrossSections = notDublicatedCrossSections.Where(x => (x.Side.Equals(crossSection.Side)) ||
                                                                                  (crossSection.Side.Equals(Side.None)) ||
                                                                                  (x.Side.Equals(Side.None))).ToList();
                if (!similarCrossSections.Any(x => x.IsContains(crossSection)))
                {
                    // Example: suppose A contains B. If B is popped first, A later evicts it. If A
                    // is popped first, B is skipped. In both cases only A remains.
                    var containedCrossSections = similarCrossSections.Where(x => crossSection.IsContains(x)).ToList();
                    notDublicatedCrossSections = notDublicatedCrossSections.Except(containedCrossSections).ToList();
                    notDublicatedCrossSections.Add(crossSection);
                }
            }
            return notDublicatedCrossSections;
        }
    }
}
