/*
 * Wrapper for surfaces with empty name and desk attributes by default; each Surface is written as
 * a direct child element.
 */
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

public class Surfaces
{
    public Surfaces()
    {
        name = string.Empty;
        desk = string.Empty;
    }

    [XmlAttribute]
    public string name;

    [XmlAttribute]
    public string desk;

    [XmlElement("Surface")]
    public Surface[] SurfaceList { get; set; }
}
