/*
 * A custom vertical profile, written as a ProfAlign element with a name attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    [Serializable]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    [XmlType(TypeName = "ProfAlign")]
    public class AlignmentProfileCustom : AlignmentProfile
    {
        /// <summary>
        /// Each point is written under the element name that matches its runtime type, so PVI,
        /// parabolic and circular entries keep their order in one mixed list.
        /// </summary>
        [XmlElement("PVI", typeof(PVIPoint))]
        [XmlElement("ParaCurve", typeof(ParaCurve))]
        [XmlElement("UnsymParaCurve", typeof(UnsymParaCurve))]
        [XmlElement("CircCurve", typeof(CircCurve))]
        public List<ProfilePoint> Points { get; set; } = new List<ProfilePoint>();

        [XmlAttribute("name")]
        public string Name { get; set; }
    }
}
