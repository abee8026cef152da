/*
 * Holds an analysis records journal and a record reader passed to its constructor, plus a UI
 * application field that the constructor leaves null.
 */
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;

internal sealed class RecordsJournalHandler : IRecordFactory
{
    private readonly IAnalysisRecordsJournal _connectedRecordsJournal;
    private readonly IRecordReader _recordReader;
    private UIApplication _uiApp;

    public RecordsJournalHandler(IAnalysisRecordsJournal connectedRecordsJournal, IRecordReader recordReader)
    {
        _connectedRecordsJournal = connectedRecordsJournal;
        _recordReader = recordReader;
    }
}
