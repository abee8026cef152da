/*
 * Reads XML attributes and child elements without throwing on absent data. A missing node,
 * attribute or name yields an empty string, false, null or an empty list. Numbers are parsed with
 * the invariant culture.
 */
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace InsertCivilData.Entities.XmlNodeValuesExtractorNS;

internal class XmlNodeValuesExtractor : IXmlNodeValuesExtractor
{
    public XmlNodeValuesExtractor()
    {
    }

    public string GetStringAttributeByName(XmlNode node, string name)
    {
        // A blank name and an absent attribute both give the empty string, so callers cannot tell
        // the two cases apart.
        return string.IsNullOrWhiteSpace(name)
            ? string.Empty
            : node?.Attributes?[name]?.InnerText ?? string.Empty;
    }

    public bool GetBoolAttributeByName(XmlNode node, string name)
    {
        // Only the exact lowercase text "true" counts; "True" or "1" give false.
        return string.IsNullOrWhiteSpace(name)
            ? false
            : node?.Attributes?[name]?.InnerText.Equals("true") == true;
    }

    public int? GetIntAttributeByName(XmlNode stationNode, string name)
    {
        // An absent attribute comes back as an empty string, which fails to parse, so the result
        // is null rather than 0.
        return name.Let(it => GetStringAttributeByName(stationNode, it))?.Let(it =>
                int.TryParse(
                    it,
                    NumberStyles.Any,
                    CultureInfo.InvariantCulture,
                    out var value
                )
                    ? value
                    : default(int?)
            );
    }

    public double? GetDoubleAttributeByName(XmlNode stationNode, string name)
    {
        return name.Let(it => GetStringAttributeByName(stationNode, it))?.Let(it =>
            double.TryParse(
                it,
                NumberStyles.Any,
                CultureInfo.InvariantCulture,
                out var value
            ) ? value : default(double?)
        );
    }

    public IList<XmlNode> GetChildNodesByName(XmlNode node, string name)
    {
        // Matching is exact and case-sensitive and covers direct children only, not deeper
        // descendants.
        return node == null
            ? []
            : node.ChildNodes.Cast<XmlNode>().Where(x => x.Name.Equals(name)).ToList();
    }

    public IList<XmlNode> GetChildNodesByName(XmlNodeList nodeList, string name)
    {
        return nodeList == null
            ? []
            : nodeList.Cast<XmlNode>().Where(x => x.Name.Equals(name)).ToList();
    }
}
