/*
 * Merges a list of roadway cross sections and returns the merged list.
 */
using System.Collections.Generic;
using InsertCivilData.Entities.CivilElements.RoadwayNS;

namespace InsertCivilData.Entities.CrossSectionMergerNS
{
    internal interface ICrossSectionMerger
    {
        IList<RoadwayCrossSection> Merge(IList<RoadwayCrossSection> crossSections);
    }
}
