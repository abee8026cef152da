/*
 * Surface definition: surfType is an attribute set from a localized key in the constructor, and
 * the point list (Pnts) and face list (Faces) are written as child elements.
 */
using MultiLan;
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    public class Definition
    {
        public Definition()
        {
            surfType = LangItem.getKey("Intelli_grid_terrain_DTM");
        }

        [XmlAttribute]
        public string surfType;

        private Pnts pnts;

        public Pnts Pnts
        {
            get => pnts;
            set => pnts = value;
        }

        private Faces faces;

        public Faces Faces
        {
            get => faces;
            set => faces = value;
        }
    }
}
