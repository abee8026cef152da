using System.Collections.Generic;
using ColorAnalyseCommonSchemas.Misc;

namespace ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS
{
    /// <summary>
    /// One colour analysis as the journal stores it: the analysed element (and the link it lies in),
    /// the direct shape that shows the colours, the scheme used and the legends made of it.
    /// </summary>
    public class AnalysisRecord
    {
        public AnalysType AnalysType { get; set; }

        public string ColorAnalyseElementUniqueId { get; set; }

        public string ElementUniqueId { get; set; }

        public string LinkInstanceUniqueId { get; set; }

        public double MainElementArea { get; set; }

        public string ProjectEditionDateInformation { get; set; }

        public string ProjectNameInformation { get; set; }

        public List<RangeLegendData> RangeLegendData { get; set; } = new List<RangeLegendData>();

        public string SchemaUniqueId { get; set; }

        public string UniqueId { get; set; }
    }
}
