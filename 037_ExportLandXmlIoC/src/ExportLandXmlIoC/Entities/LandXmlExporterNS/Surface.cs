/*
 * Surface element defaulting to an empty name and desk and a state of "design". Non-null strings
 * make XmlSerializer write these attributes even when empty.
 */
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

public class Surface
{
    public Surface()
    {
        name = string.Empty;
        desk = string.Empty;
        state = "design";
    }

    [XmlAttribute]
    public string name;

    [XmlAttribute]
    public string desk;

    [XmlAttribute]
    public string state;

    public Definition Definition { get; set; }
}
