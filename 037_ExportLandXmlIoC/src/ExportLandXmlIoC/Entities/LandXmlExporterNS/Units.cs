/*
 * Holds metric or imperial units; XmlSerializer omits whichever is null.
 */
namespace ExportLandXmlIoC.Entities.LandXmlExporterNS;

public class Units
{
    public Metric Metric { get; set; }

    public Imperial Imperial { get; set; }
}
