/*
 * Project element with a name attribute; XmlSerializer needs the parameterless constructor.
 */
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

public class Project
{
    [XmlAttribute] public string name;

    public Project()
    {
    }

    public Project(string name) => this.name = name;
}
