/*
 * Application block: name, manufacturer and manufacturerURL are written as XML attributes, and
 * Author is written as a child element.
 */
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    public class Application
    {
        [XmlAttribute]
        public string name;

        [XmlAttribute]
        public string manufacturer;

        [XmlAttribute]
        public string manufacturerURL;
        private Author author;

        public Application()
        {
        }

        public Author Author
        {
            get => author;
            set => author = value;
        }
    }
}
