/*
 * Stores the list of analysis records as one JSON string in an extensible-storage entity on a
 * DataStorage element of the Revit document. Loading only reads: it looks the schema up without
 * building it and returns an empty list when the schema, the storage element or a valid entity is
 * missing. Saving builds the schema and creates the DataStorage element when needed, then
 * overwrites the whole entity, so each save replaces every record stored before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;

internal sealed class SchemaRecordStorage : IAnalysisRecordsStore
{
    /// <summary>
    /// Fixed schema id; lookup, building, the storage-element filter and the entity check all use
    /// it.
    /// </summary>
    private readonly Guid _schemaGuid = new Guid("83F69947-2215-4E9B-A2E6-C9CEB05CA4ED");

    public SchemaRecordStorage()
    {

    }

    public IList<AnalysisRecord> LoadRecords(Document doc)
    {
        Schema schema = Schema.Lookup(_schemaGuid);
        // A missing schema means there is nothing to read, so none is created here.
        if (schema == null || !schema.IsValidObject || schema.GUID.Equals(Guid.Empty))
            return new List<AnalysisRecord>();

        Element elem = GetDataStorage(doc);
        if (elem == null)
            return new List<AnalysisRecord>();

        Entity entity = elem.GetEntity(schema);
        if (!IsEntityValid(entity))
            return new List<AnalysisRecord>();

        string entityValue = entity.Get<string>("AnalysisRecordValue");
        IList<AnalysisRecord> res = RecordsSnapshot.FromJson(entityValue).Records;
        return res;

    }

    private Element GetElement(Document doc)
    {
        // Reuses the first matching DataStorage element and creates one only when none carries
        // this schema.
        return GetDataStorage(doc) ?? CreateNewDataStorage(doc);
    }

    private bool IsEntityValid(Entity entity)
    {
        return entity != null && 
               entity.IsValid() &&
               entity.IsValidObject && 
               entity.SchemaGUID.Equals(_schemaGuid);
    }

    private Element CreateNewDataStorage(Document doc)
    {
        return DataStorage.Create(doc);
    }

    private Element GetDataStorage(Document doc)
    {
        ExtensibleStorageFilter filter = new ExtensibleStorageFilter(_schemaGuid);
        // FirstElement returns null when no DataStorage carries an entity of this schema; when
        // several do, only the first is used.
        return new FilteredElementCollector(doc).
            OfClass(typeof(DataStorage)).
            WherePasses(filter).FirstElement();
    }

    private Schema GetSchema()
    {
        Schema schema = Schema.Lookup(_schemaGuid);
        // Builds the schema only when this GUID is not already registered.
        if (schema == null || !schema.IsValidObject)
        {
            schema = BuildSchema();
        }
        return schema;
    }

    private Schema BuildSchema()
    {
        SchemaBuilder schemaBuilder = new SchemaBuilder(_schemaGuid);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("SchemaRecordsJournalStorage");
        schemaBuilder.AddSimpleField("AnalysisRecordValue", typeof(string));
        return schemaBuilder.Finish();
    }

    public void SaveRecords(Document doc, IList<AnalysisRecord> records)
    {
        Schema schema = GetSchema();
        Element elem = GetElement(doc);
        Entity entity = new Entity(schema);
        RecordsSnapshot arl = new RecordsSnapshot(records);
        string jsonRecords = arl.ToJson();
        entity.Set<string>("AnalysisRecordValue", jsonRecords);
        // SetEntity replaces any entity of the same schema already on the element.
        elem.SetEntity(entity);
    }
}
