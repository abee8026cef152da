/*
 * Saves and loads the schedule settings as one JSON string kept in an extensible-storage entity on
 * a DataStorage element of the document. The schema is looked up by its fixed GUID and built on
 * first save. The same StringDecoder.xy key names the schema's single string field and is used for
 * both Set and Get, so all three must stay in step.
 */
#region Namespaces

using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

#endregion

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class SettingsStorage : IElementStateStore
{
    private System.Guid _schemaGuid = new System.Guid(StringDecoder.xy(-934435407));

    /// <summary>
    /// This modifies the document, so it must run inside an open transaction. An existing storage
    /// element carrying this schema is reused and its entity replaced.
    /// </summary>
    public void SaveSettings(Document doc, ScheduleSettings wrapper)
    {
        var entity = new Entity(GetOrCreateSchema());
        var itemiseJonStr = wrapper.SerializeToJson();
        entity.Set(StringDecoder.xy(-934435382), itemiseJonStr);
        GetOrCreateDataStorage(doc).SetEntity(entity);
    }

    private DataStorage GetOrCreateDataStorage(Document doc)
    {
        return FindDataStorage(doc) ?? CreateDataStorage(doc);
    }

    private DataStorage CreateDataStorage(Document doc)
    {
        return DataStorage.Create(doc);
    }

    private DataStorage FindDataStorage(Document doc)
    {
        var filter = new ExtensibleStorageFilter(_schemaGuid);

        // Only the first DataStorage carrying an entity of this schema is used.
        return new FilteredElementCollector(doc)
            .OfClass(typeof(DataStorage))
            .WherePasses(filter)
            .FirstOrDefault() as DataStorage;
    }

    private Schema GetOrCreateSchema()
    {
        return FindSchema() ?? CreateSchema();
    }

    private Schema CreateSchema()
    {
        var builder = new SchemaBuilder(_schemaGuid);
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetWriteAccessLevel(AccessLevel.Public);
        builder.SetSchemaName(StringDecoder.xy(-934435329));
        builder.AddSimpleField(StringDecoder.xy(-934435382), typeof(string));
        return builder.Finish();
    }

    private Schema FindSchema()
    {
        var schema = Schema.Lookup(_schemaGuid);

        return IsValidSchema(schema) ? schema : null;
    }

    private bool IsValidSchema(Schema schema)
    {
        return schema?.IsValidObject == true && !schema.GUID.Equals(System.Guid.Empty);
    }

    public ScheduleSettings LoadSettings(Document doc)
    {
        var schema = FindSchema();

        // With no schema loaded in this session or no storage element in the document, defaults
        // are returned instead of reading anything.
        if (!IsValidSchema(schema)) return ScheduleSettings.CreateDefault();

        var dataStoarge = FindDataStorage(doc);
        if (dataStoarge is null) return ScheduleSettings.CreateDefault();

        var entity = dataStoarge.GetEntity(schema);
        return ScheduleSettings.DeserializeFromJson(entity.Get<string>(StringDecoder.xy(-934435382)));
    }
}
