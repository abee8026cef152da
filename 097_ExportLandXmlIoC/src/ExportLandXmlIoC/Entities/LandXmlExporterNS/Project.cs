/*
 * Project element whose only content is a name attribute, which the constructor can set.
 */
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    public class Project
    {
        [XmlAttribute] public string name;

        public Project()
        {
        }

        public Project(string name)
        {
            this.name = name;
        }
    }
}
