/*
 * A surface profile, written as a ProfSurf element with name and state attributes and a 2D point
 * list as a child element.
 */
using System;
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    [Serializable]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    [XmlType(TypeName = "ProfSurf")]
    public class AlignmentProfileSurface : AlignmentProfile
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("state")]
        public string State { get; set; }

        public PointCollection2D PntList2D { get; set; }
    }
}
