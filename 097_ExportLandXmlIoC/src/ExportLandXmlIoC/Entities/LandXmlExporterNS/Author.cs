/*
 * Author details written as three XML attributes.
 */
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    public class Author
    {
        [XmlAttribute] public string createdBy;
        [XmlAttribute] public string createdByEmail;
        [XmlAttribute] public string company;
    }
}
