/*
 * Declares typed reads of XML attributes and child nodes. The double and int reads return nullable
 * values, so callers must handle null, while the bool read has no such case. Child lookup accepts
 * either one node or a whole XmlNodeList.
 */
using System.Collections.Generic;
using System.Xml;

namespace InsertCivilData.Entities.XmlNodeValuesExtractorNS
{
    internal interface IXmlNodeValuesExtractor
    {
        string GetStringAttributeByName(XmlNode node, string name);
        bool GetBoolAttributeByName(XmlNode node, string name);
        IList<XmlNode> GetChildNodesByName(XmlNode node, string name);

        IList<XmlNode> GetChildNodesByName(XmlNodeList nodeList, string name);
        double? GetDoubleAttributeByName(XmlNode stationNode, string name);
        int? GetIntAttributeByName(XmlNode stationNode, string name);
    }
}
