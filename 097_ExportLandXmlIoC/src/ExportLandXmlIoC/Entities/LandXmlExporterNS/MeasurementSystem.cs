/*
 * Unit settings written as attributes. The angular and direction units default from one localized
 * key, and subclasses set linearUnit.
 */
using MultiLan;
using System.Xml.Serialization;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    public class MeasurementSystem
    {
        [XmlAttribute] public string linearUnit;
        [XmlAttribute] public string angularUnit = LangItem.getKey("Degrees_decimal_degrees");
        [XmlAttribute] public string directionUnit = LangItem.getKey("Degrees_decimal_degrees");
    }
}
