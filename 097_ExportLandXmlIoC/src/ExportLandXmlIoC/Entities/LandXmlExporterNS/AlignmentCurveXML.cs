/*
 * Base of the LandXML 1.2 alignment geometry: XmlInclude lets XmlSerializer handle Line, Arc and
 * Spiral subclasses through this type, each with start and end points.
 */
using System;
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    [Serializable]
    [XmlInclude(typeof(LineXML))]
    [XmlInclude(typeof(ArcXML))]
    [XmlInclude(typeof(SpiralXML))]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    public abstract class AlignmentCurveXML
    {
        public XmlPoint Start { get; set; }

        public XmlPoint End { get; set; }
    }
}
