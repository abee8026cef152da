/*
 * Empty abstract base whose XmlInclude attributes let one list hold both surface and custom
 * profiles for serialization.
 */
using System;
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    [Serializable]
    [XmlInclude(typeof(AlignmentProfileSurface))]
    [XmlInclude(typeof(AlignmentProfileCustom))]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    public abstract class AlignmentProfile
    {
    }
}
