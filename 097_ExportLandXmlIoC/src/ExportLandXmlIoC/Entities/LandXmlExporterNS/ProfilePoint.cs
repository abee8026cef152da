/*
 * Abstract base for profile entries. XmlInclude lets the serializer accept PVIPoint wherever
 * ProfilePoint is declared.
 */
using System;
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    [XmlInclude(typeof(PVIPoint))]
    [Serializable]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
    public abstract class ProfilePoint
    {
    }
}
