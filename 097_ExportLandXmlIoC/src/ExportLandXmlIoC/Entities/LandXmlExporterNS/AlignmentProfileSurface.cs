/*
 * Describes a surface profile of an alignment, serialized as a ProfSurf element in the LandXML
 * namespace, with name and state attributes and its points as a 2D point list.
 */
using System;
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    [XmlType(TypeName = "ProfSurf")]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    [Serializable]
    public class AlignmentProfileSurface : AlignmentProfile
    {
        public AlignmentProfileSurface()
        {
            
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("state")]
        public string State { get; set; }

        public PointCollection2D PntList2D { get; set; }
    }
}
