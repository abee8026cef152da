using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;

/// <summary>
/// Which records are kept when the journal is saved.
/// </summary>
internal sealed partial class AnalysisRecordsJournal
{
    /// <summary>
    /// A record is kept with the scheme it was coloured by; one whose colouring never happened or
    /// was removed names none.
    /// </summary>
    private bool IsPersistableRecord(AnalysisRecord record)
    {
        return !string.IsNullOrEmpty(record.SchemaUniqueId);
    }
}
