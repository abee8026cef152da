/*
 * Author details written as three attributes; fields left null are omitted.
 */
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

public class Author
{
    [XmlAttribute] public string createdBy;

    [XmlAttribute] public string createdByEmail;

    [XmlAttribute] public string company;
}
