/*
 * Takes a list of roadway cross sections and returns a list with the duplicated entries removed.
 */
using System.Collections.Generic;
using InsertCivilData.Entities.CivilElements.RoadwayNS;

namespace InsertCivilData.Entities.CrossSectionDuplicateRemoverNS
{
    internal interface ICrossSectionDuplicateRemover
    {
        IList<RoadwayCrossSection> RemoveDuplicated(IList<RoadwayCrossSection> crossSections);
    }
}
