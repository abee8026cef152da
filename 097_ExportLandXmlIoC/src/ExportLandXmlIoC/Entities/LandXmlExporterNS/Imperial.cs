/*
 * Measurement system whose linear unit comes from the localized key Ft.
 */
using MultiLan;
namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    public class Imperial : MeasurementSystem
    {
        public Imperial()
        {
            linearUnit = LangItem.getKey("Ft");
        }
    }
}
