/*
 * Metric units use meters for length, with inherited degrees for angles.
 */
namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

public class Metric : MeasurementSystem
{
    public Metric() => linearUnit = "meter";
}
