/*
 * Serializes as the LandXML ProfAlign element: a name attribute plus an ordered list of profile
 * points.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    [Serializable()]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    [XmlType("ProfAlign")]
    public class AlignmentProfileCustom : AlignmentProfile
    {

        /// <summary>
        /// Each item is written under the element name of its runtime type (PVI, ParaCurve,
        /// UnsymParaCurve or CircCurve) in list order, so PVIs and curves can interleave.
        /// </summary>
        [XmlElement("PVI", typeof(PVIPoint))]
        [XmlElement("ParaCurve", typeof(ParaCurve))]
        [XmlElement("UnsymParaCurve", typeof(UnsymParaCurve))]
        [XmlElement("CircCurve", typeof(CircCurve))]
        public List<ProfilePoint > Points { get; set; } = new();
       
        [XmlAttribute("name")]
        public string Name { get; set; }
    }

    
}
