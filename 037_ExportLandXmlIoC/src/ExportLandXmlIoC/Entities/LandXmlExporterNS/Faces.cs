/*
 * Each face string becomes a sibling F element, with no wrapper.
 */
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

public class Faces
{
    [XmlElement("F")]
    public string[] FList { get; set; }
}
