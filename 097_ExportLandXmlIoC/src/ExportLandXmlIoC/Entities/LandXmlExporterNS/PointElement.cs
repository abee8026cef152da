/*
 * Point entry with an id attribute and its text as element content.
 */
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    public class PointElement
    {
        [XmlAttribute] public string id;

        [XmlText] public string text;
    }
}
