/*
 * Sorts an alignment's roadway cross sections and returns them as a list of lists.
 */
using System.Collections.Generic;
using InsertCivilData.Entities.CivilElements.RoadwayNS;

namespace InsertCivilData.Entities.CrossSectionSorterNS
{
    internal interface ICrossSectionSorter
    {
        IList<IList<RoadwayCrossSection>> Sort(Alignment alignment);
    }
}
