using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages;

namespace ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS
{
    /// <summary>
    /// A legend made of an analysis: the legend element and the settings it was made with.
    /// </summary>
    public class RangeLegendData
    {
        public LegendSettings LegendSettings { get; set; }

        public string RangeLegendUniqueId { get; set; }
    }
}
