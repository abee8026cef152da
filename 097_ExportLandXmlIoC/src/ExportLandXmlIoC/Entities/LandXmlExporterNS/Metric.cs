/*
 * Measurement system whose linear unit comes from the localized key M.
 */
using MultiLan;
namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    public class Metric : MeasurementSystem
    {
        public Metric()
        {
            linearUnit = LangItem.getKey("M");
        }
    }
}
