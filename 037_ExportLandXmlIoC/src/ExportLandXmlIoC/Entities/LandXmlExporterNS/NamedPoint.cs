/*
 * Point written as an id attribute plus its raw text content.
 */
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

public class NamedPoint
{
    [XmlAttribute]
    public string id;
    [XmlText]
    public string text;
}
