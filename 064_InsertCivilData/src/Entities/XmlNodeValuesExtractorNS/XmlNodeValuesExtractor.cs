/*
 * Reads typed values from XML nodes without throwing on missing data: a null node, a blank name or
 * an absent attribute turns into an empty string, false, an empty list or null. The numeric
 * getters go through GetStringAttributeByName and parse its text with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace InsertCivilData.Entities.XmlNodeValuesExtractorNS
{
    internal class XmlNodeValuesExtractor : IXmlNodeValuesExtractor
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
            return node?.Attributes?[name]?.InnerText ?? string.Empty;
        }

        public bool GetBoolAttributeByName(XmlNode node, string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }
            // Only the exact lowercase text "true" counts; "True" or "1" give false.
            return node?.Attributes?[name]?.InnerText.Equals("true") ?? false;
        }

        public IList<XmlNode> GetChildNodesByName(XmlNode node, string name)
        {
            if (node is null)
            {
                return [];
            }
            // Names are matched exactly and case-sensitively against direct children only.
            return node.ChildNodes.Cast<XmlNode>().Where(x => x.Name.Equals(name)).ToList();
        }

        public IList<XmlNode> GetChildNodesByName(XmlNodeList nodeList, string name)
        {
            if (nodeList is null)
            {
                return [];
            }
            return nodeList.Cast<XmlNode>().Where(x => x.Name.Equals(name)).ToList();
        }

        public double? GetDoubleAttributeByName(XmlNode stationNode, string name)
        {
            // A missing attribute comes back as an empty string, which fails TryParse, so the
            // result is null rather than 0.
            var text = GetStringAttributeByName(stationNode, name);

            if (text is null)
            {
                return default;
            }

            var isParsed = double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out var result);
            if (!isParsed)
            {
                return default;
            }

            return result;
        }

        public int? GetIntAttributeByName(XmlNode stationNode, string name)
        {
            var text = GetStringAttributeByName(stationNode, name);

            if (text is null)
            {
                return default;
            }

            // NumberStyles.Any also accepts text such as "1,000" as 1000. A value with a nonzero
            // fractional part, such as "1.5", fails and gives null.
            var isParsed = int.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out var result);
            if (!isParsed)
            {
                return default;
            }

            return result;
        }
    }
}
