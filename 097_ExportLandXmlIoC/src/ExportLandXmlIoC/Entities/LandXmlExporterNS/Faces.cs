/*
 * Holds face strings. Each one is written as its own F element, with no wrapping array element.
 */
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    public class Faces
    {
        private string[] fList;

        [XmlElement("F")]
        public string[] FList
        {
            get => fList;
            set => fList = value;
        }
    }
}
