/*
 * Contract that collects CrossSectionElement items from a road XmlNode, with an XmlDocument passed
 * alongside it.
 */
using InsertCivilData.Entities.MainViewItemNS;
using System.Collections.Generic;
using System.Xml;

namespace InsertCivilData.Entities.RoadwayCrossSectionCollectorNS
{
    internal interface IRoadwayCrossSectionCollector
    {
        IList<CrossSectionElement> Collect(XmlNode roadNode, XmlDocument xmlDoc);
    }
}
