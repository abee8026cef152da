/*
 * Holds the Metric and Imperial unit settings as child elements. Both start null, and a null child
 * is left out of the serialized output.
 */
namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    public class Units
    {
        private Metric metric;
        private Imperial imperial;


        public Units()
        {
        }


        public Metric Metric
        {
            get { return this.metric; }
            set { this.metric = value; }
        }


        public Imperial Imperial
        {
            get { return this.imperial; }
            set { this.imperial = value; }
        }
    }
}
