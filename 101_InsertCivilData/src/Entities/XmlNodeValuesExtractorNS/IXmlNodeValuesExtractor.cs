/*
 * Contract that reads typed attribute values and named child nodes from a single XmlNode or an
 * XmlNodeList.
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
        /// <summary>
        /// The double and int readers return nullable types, so callers must handle null, while the
        /// bool reader returns a plain bool.
        /// </summary>
        double? GetDoubleAttributeByName(XmlNode stationNode, string name);
        int? GetIntAttributeByName(XmlNode stationNode, string name);
    }
}
