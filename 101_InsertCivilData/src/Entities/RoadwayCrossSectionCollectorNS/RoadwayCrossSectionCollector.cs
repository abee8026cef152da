/*
 * Reads a LandXML document and collects the distinct names of closed cross-section entries that
 * belong to a road's alignment. The road node's Alignment attribute selects CrossSection nodes,
 * found under CrossSections under the root, whose Name attribute matches it. Within each selected
 * node, the names are gathered from the station entries marked Closed. Each name is wrapped as a
 * cross-section element, and one topo element is appended whenever the list is not empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;

namespace InsertCivilData.Entities.RoadwayCrossSectionCollectorNS
{
    internal class RoadwayCrossSectionCollector : IRoadwayCrossSectionCollector
    {
        private readonly IXmlNodeValuesExtractor _xmlNodeValuesExtractor;
        public RoadwayCrossSectionCollector(IXmlNodeValuesExtractor xmlNodeValuesExtractor)
        {
            _xmlNodeValuesExtractor = xmlNodeValuesExtractor;
        }

        /// <summary>
        /// Returns an empty list when the XML has no root element or when no closed cross section
        /// matches. In both cases no topo element is added. Names are made distinct per station,
        /// per alignment node and over the whole result, so a name that appears under several
        /// stations produces a single element.
        /// </summary>
        public IList<CrossSectionElement> Collect(XmlNode roadNode, XmlDocument xmlDoc)
        {
            IList<string> alignmentNames = GetAlignmentNames(roadNode);

            XmlNodeList? nodes = xmlDoc.DocumentElement?.ChildNodes;
            if (nodes == null)
            {
                return new List<CrossSectionElement>();
            }

            var result = _xmlNodeValuesExtractor.GetChildNodesByName(nodes, LandXmlNodeNames.CrossSections)
                                                .SelectMany(s => _xmlNodeValuesExtractor.GetChildNodesByName(s, LandXmlNodeNames.CrossSection))
                                                .Where(x => alignmentNames.Any(s => _xmlNodeValuesExtractor.GetStringAttributeByName(x, LandXmlAttributeNames.Name).Equals(s)))
                                                .SelectMany(CollectCrossSectionsFromAlignment)
                                                .Distinct()
                                                .Select(s => new CrossSectionElement(s, CivilElementType.CrossSection))
                                                .ToList();
            if (!result.Any())
            {
                return result;
            }

            // The topo element comes after all named cross sections, so it is always the last
            // entry of a non-empty result.
            CrossSectionElement topoCrossSectionElement = CrossSectionElement.CreateTopoInRoadwayElement();
            result.Add(topoCrossSectionElement);
            return result;
        }

        private IEnumerable<string> CollectCrossSectionsFromAlignment(XmlNode alignmentNode)
        {
            // Walks two levels down, from Superelevation children to their Station children, and
            // collects the names from each station.
            return _xmlNodeValuesExtractor.GetChildNodesByName(alignmentNode, LandXmlAttributeNames.Superelevation)
                                          .SelectMany(s => _xmlNodeValuesExtractor.GetChildNodesByName(s, LandXmlAttributeNames.Station))
                                          .SelectMany(CollectCrossSectionsFromStation)
                                          .Distinct();
        }

        private IEnumerable<string> CollectCrossSectionsFromStation(XmlNode stationNode)
        {
            // Only child entries whose Closed attribute reads as true contribute their Name.
            var names = _xmlNodeValuesExtractor.GetChildNodesByName(stationNode, LandXmlNodeNames.DElAttribute)
                                             .Where(GetIsClosedFromAttribute)
                                             .Select(GetName)
                                             .Distinct()
                                             .ToList();
            return names;
        }

        /// <summary>
        /// The list always holds exactly one name, the road node's Alignment attribute.
        /// </summary>
        private IList<string> GetAlignmentNames(XmlNode roadNode)
        {
            return new List<string>
                   {
                       _xmlNodeValuesExtractor.GetStringAttributeByName(roadNode, LandXmlAttributeNames.Alignment),
                   };
        }

        private bool GetIsClosedFromAttribute(XmlNode crossSectionNode)
        {
            return _xmlNodeValuesExtractor.GetBoolAttributeByName(crossSectionNode, LandXmlAttributeNames.Closed);
        }

        private string GetName(XmlNode crossSectionNode)
        {
            return _xmlNodeValuesExtractor.GetStringAttributeByName(crossSectionNode, LandXmlAttributeNames.Name);
        }
    }
}
