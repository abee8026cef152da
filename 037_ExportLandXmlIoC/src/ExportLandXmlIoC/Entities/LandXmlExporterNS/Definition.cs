/*
 * TIN surface definition holding its point set as Pnts and its faces.
 */
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

public class Definition
{
    public Definition() => surfType = "TIN";

    [XmlAttribute]
    public string surfType;

    [XmlElement("Pnts")]
    public Points PointSet { get; set; }

    public Faces Faces { get; set; }
}
