/*
 * Pairs one stored analysis record with values resolved against a document: a display name, the
 * analysis type and the id of the color analysis element the record points to.
 */
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.Misc;

internal sealed partial class AnalysisItem
{
    private string _name;
    private AnalysType _analysType;
    private ElementId _colorAnalyseElementId;

    private readonly AnalysisRecord _caAnalyseRecord;

    public AnalysisItem(Document doc, AnalysisRecord caAnalyseRecord)
    {
        // GetElement with a unique id string returns null when no element in this document has
        // that id.
        var elem = doc.GetElement(caAnalyseRecord.ColorAnalyseElementUniqueId);

        Name = FormatName(elem, caAnalyseRecord);
        DefineAnalysType(caAnalyseRecord.AnalysType);
        // A missing element falls back to InvalidElementId, so the item is still built when the
        // record's element is gone.
        DefineElementId(elem?.Id ?? ElementId.InvalidElementId);

        _caAnalyseRecord = caAnalyseRecord;

    }

    public string Name
    {
        get => _name;
        set => _name = value;
    }
}
