/*
 * The Application element of a LandXML document: name, manufacturer and manufacturerURL are
 * written as attributes, and Author as a child element.
 */
using ExportLandXmlIoC.Entities.LandXmlExporterNS;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    public class Application
    {
        [System.Xml.Serialization.XmlAttribute()]
        public string name;
        [System.Xml.Serialization.XmlAttribute()]
        public string manufacturer;
        [System.Xml.Serialization.XmlAttribute()]
        public string manufacturerURL;
        private Author m_author;
        public Author Author
        {
            get { return m_author; }
            set { m_author = value; }
        }
    }
}
