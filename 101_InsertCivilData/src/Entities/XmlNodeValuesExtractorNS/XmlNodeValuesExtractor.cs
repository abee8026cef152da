/*
 * Reads attribute values and child nodes from XML with defaults in place of exceptions. Missing
 * nodes, names or attributes give an empty string, false, an empty list or null, and numbers are
 * parsed with the invariant culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace InsertCivilData.Entities.XmlNodeValuesExtractorNS
{
    internal class XmlNodeValuesExtractor: IXmlNodeValuesExtractor
    {
        public XmlNodeValuesExtractor()
        {
        }

        public string GetStringAttributeByName(XmlNode node, string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return string.Empty;
            }

            var value = node?.Attributes?[name]?.InnerText ?? string.Empty;

            return value;
        }
        
        /// <summary>
        /// Only the exact lowercase text true counts, so True or 1 give false.
        /// </summary>
        public bool GetBoolAttributeByName(XmlNode node, string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }

            var isValid = node?.Attributes?[name]?.InnerText.Equals("true") ?? false;

            return isValid;
        }

        /// <summary>
        /// Searches direct children only, with a case-sensitive name match.
        /// </summary>
        public IList<XmlNode> GetChildNodesByName(XmlNode node, string name)
        {
            if (node == null)
            {
                return new List<XmlNode>();
            }

            return node.ChildNodes.Cast<XmlNode>().Where(x => x.Name.Equals(name)).ToList();
        }
        
        public IList<XmlNode> GetChildNodesByName(XmlNodeList nodeList, string name)
        {
            if (nodeList == null)
            {
                return new List<XmlNode>();
            }
            return nodeList.Cast<XmlNode>().Where(x => x.Name.Equals(name)).ToList();
        }

        /// <summary>
        /// A missing attribute comes back as an empty string, which fails parsing, so the result is
        /// null.
        /// </summary>
        public double? GetDoubleAttributeByName(XmlNode stationNode, string name)
        {
            var a = GetStringAttributeByName(stationNode, name);
            if (a == null)
            {
                return null;
            }

            return !double.TryParse(a, NumberStyles.Any, CultureInfo.InvariantCulture, out var startStationAngleAngle) ? null : startStationAngleAngle;
        }

        public int? GetIntAttributeByName(XmlNode stationNode, string name)
        {
            var a = GetStringAttributeByName(stationNode, name);
            if (a == null)
            {
                return null;
            }

            return !int.TryParse(a, NumberStyles.Any, CultureInfo.InvariantCulture, out var startStationAngleAngle) ? null : startStationAngleAngle;
        }
    }
}
