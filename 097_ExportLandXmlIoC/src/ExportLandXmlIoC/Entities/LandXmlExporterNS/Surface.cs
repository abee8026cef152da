/*
 * A LandXML surface: name, desk and state become XML attributes and Definition becomes a child
 * element. A new instance has empty name and desk, and its state is Existing.
 */
namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    public class Surface
    {
        public Surface()
        {
            this.name = string.Empty;
            this.desk = string.Empty;
            this.state = "Existing";
        }

        private Definition definition;

        [System.Xml.Serialization.XmlAttribute]
        public string name;

        [System.Xml.Serialization.XmlAttribute]
        public string desk;

        [System.Xml.Serialization.XmlAttribute]
        public string state;


        public Definition Definition
        {
            get { return this.definition; }
            set { this.definition = value; }
        }
    }
}
