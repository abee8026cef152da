/*
 * Holds surface points. Each one is written directly as a P element, with no wrapping array
 * element.
 */
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    public class Pnts
    {
        private PointElement[] pList;

        [XmlElement("P")]
        public PointElement[] PList
        {
            get => pList;
            set => pList = value;
        }
    }
}
