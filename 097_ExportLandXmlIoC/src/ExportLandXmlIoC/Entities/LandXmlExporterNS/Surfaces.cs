/*
 * Groups surfaces for LandXML: name and desk become attributes, and each array entry becomes a
 * repeated Surface element. A null array writes none.
 */
namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    public class Surfaces
    {
        public Surfaces()
        {
            this.name = string.Empty;
            this.desk = string.Empty;
        }

        [System.Xml.Serialization.XmlAttribute]
        public string name;

        [System.Xml.Serialization.XmlAttribute]
        public string desk;

        private Surface[] surfaceList;


        [System.Xml.Serialization.XmlElement("Surface")]
        public Surface[] SurfaceList
        {
            get { return this.surfaceList; }
            set { this.surfaceList = value; }
        }
    }
}
