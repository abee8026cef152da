/*
 * Empty base through which XmlSerializer handles surface and custom profiles polymorphically in
 * the LandXML 1.2 namespace.
 */
using System;
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    [Serializable()]
    [XmlInclude(typeof(AlignmentProfileSurface))]
    [XmlInclude(typeof(AlignmentProfileCustom))]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    public abstract class AlignmentProfile
    {
    }
}
