/*
 * Abstract base for profile elements; XmlInclude registers PVIPoint as a derived type for
 * serialization.
 */
using System;
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

[Serializable]
[XmlInclude(typeof(PVIPoint))]
[XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = true)]
public abstract class ProfilePoint
{
}
