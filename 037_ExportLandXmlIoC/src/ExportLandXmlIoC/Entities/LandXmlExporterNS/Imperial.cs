/*
 * Imperial units use feet for length, with inherited degrees for angles.
 */
namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

public class Imperial : MeasurementSystem
{
    public Imperial() => linearUnit = "foot";
}
