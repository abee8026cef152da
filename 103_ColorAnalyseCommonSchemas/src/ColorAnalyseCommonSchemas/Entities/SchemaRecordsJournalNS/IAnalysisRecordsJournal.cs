using System.Collections.Generic;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Misc;

namespace ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS
{
    /// <summary>
    /// The document's colour analyses, read from and saved to its storage, by record id.
    /// </summary>
    public interface IAnalysisRecordsJournal
    {
        void AddRecords(List<AnalysisRecord> addedRecords);

        IList<AnalysisRecord> FindRecords(string prefix, string suffix);

        IList<string> GetAllRecordsIds();

        IList<AnalysisRecord> GetAllSavedRecords(Document doc);

        AnalysType GetAnalysType(string recordId);

        double GetArea(string mainElementId);

        string GetColorAnalysElementUniqueId(string recordId);

        IList<ElementId> GetElementIds();

        IList<RangeLegendData> GetRangeLegendData(string recordId);

        string GetRangeSchemaUniqueId(string recordId);

        string GetRecordByColorAnalysUniqueId(string colorAnalysElementId);

        IList<string> GetRecordsBySchemaUniqueId(string uniqueId);

        string GetSourceElementLinkInstanceUniqueId(string recordId);

        string GetSourceElementUniqueId(string recordId);

        void InitFromCollectedDataStorageSchemas();

        void InitFromDocument(Document document);

        void RemoveRecords(IList<string> recordIdsToDelete);

        void RemoveSchemasByColorAnalysElementUniqueId(IList<string> colorAnalysElementIdToDelete);

        void SaveRecords(Document doc, IList<AnalysisRecord> records);

        void SaveToDocument();

        void SetColorAnalysUniqueId(string recordId, string colorAnalysUniqueId);

        void SetRangeLegendData(string recordId, List<RangeLegendData> rangeLegendData);

        void SetSchemaUniqueId(string key, string value);
    }
}
