/*
 * Base for unit elements: subclasses set linearUnit, while angles and directions default to
 * degrees.
 */
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

public class MeasurementSystem
{
    [XmlAttribute] public string linearUnit;

    [XmlAttribute] public string angularUnit = "degrees";

    [XmlAttribute] public string directionUnit = "degrees";
}
