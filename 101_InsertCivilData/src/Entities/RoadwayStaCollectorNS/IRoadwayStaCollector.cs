/*
 * Contract that reads a list of doubles and a list of ProfileWithType from an XmlNode, with an
 * XmlDocument passed alongside it.
 */
using System.Collections.Generic;
using System.Xml;

namespace InsertCivilData.Entities.RoadwayStaCollectorNS
{
    internal interface IRoadwayStaCollector
    {
        IList<double> CollectSta(XmlNode node, XmlDocument xmlDocument);
        IList<ProfileWithType> CollectProfileNames(XmlNode node, XmlDocument xmlDocument);
    }
}
