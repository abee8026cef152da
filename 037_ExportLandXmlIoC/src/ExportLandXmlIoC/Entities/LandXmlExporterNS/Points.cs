/*
 * Each point becomes a sibling P element, with no wrapper.
 */
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

public class Points
{
    [XmlElement("P")]
    public NamedPoint[] PList { get; set; }
}
