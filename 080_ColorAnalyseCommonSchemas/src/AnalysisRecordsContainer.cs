/*
 * Keeps the caller's list of analysis records by reference, without copying it, and lets callers
 * replace the list through the Records setter.
 */
using System.Collections.Generic;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;

internal sealed class AnalysisRecordsContainer
{
    public AnalysisRecordsContainer(IList<AnalysisRecord> records)
    {
        Records = records;
    }

    public IList<AnalysisRecord> Records { get; set; }
}
