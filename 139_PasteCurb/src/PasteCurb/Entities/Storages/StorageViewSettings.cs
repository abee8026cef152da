/*
 * Saves and restores view options for a whole document in a DataStorage element whose schema holds
 * a railing type id, an integer view mode and a bound flag. Get reads the first DataStorage that
 * passes the schema's GUID filter. If no such element holds a valid entity, Get returns
 * ViewInitialOptions.Default. Set reuses that element or creates a new one, then overwrites its
 * entity.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using System.Linq;

namespace PasteCurb.Entities.Storages;

public class StorageViewSettings
{
    private static readonly Guid _guid = new Guid("F0A19237-153B-4005-B1EE-21BF71C4E97F");
    public static Guid Guid => _guid;

    public static ViewInitialOptions Get(Document doc)
    {
        var schema = GetSchema();
        var entity = GetDataStorage(doc)?.GetEntity(schema);
        // Because of the null-conditional read, a document with no storage element also ends up
        // here.
        if (!CheckEntityIsValid(entity)) return ViewInitialOptions.Default;
        var railingTypeId = entity.Get<ElementId>("railingTypeId");
        // The mode is saved as an int and cast back to Option, so the enum's numeric values must
        // stay the same for saved documents to read correctly.
        var mode = (Option)entity.Get<int>("viewMode");
        var isBound = entity.Get<bool>("isBound");
        return new ViewInitialOptions(isBound, railingTypeId, mode, true);
    }

    static DataStorage GetDataStorage(Document doc)
    {
        var dataStorages = new FilteredElementCollector(doc)
           .OfClass(typeof(DataStorage))
           .WherePasses(new ExtensibleStorageFilter(Guid))
           .Cast<DataStorage>();
        // When several storage elements carry the schema, only the first one the collector returns
        // is used.
        return dataStorages.FirstOrDefault();
    }

    static DataStorage CreateDataService(Document doc)
    {
        // Creating an element needs an open transaction, so Set must be called inside one.
        return DataStorage.Create(doc);
    }

    public static void Set(Document doc, ViewInitialOptions options)
    {
        var schema = GetSchema();
        var service = GetOrCreateDataServices(doc);
        var entity = new Entity(schema);
        entity.Set("railingTypeId", options.RailingTypeId);
        entity.Set("isBound", options.IsBound);
        entity.Set("viewMode", (int)options.Option);
        // This replaces the earlier entity, so the element holds only one set of options.
        service.SetEntity(entity);
    }

    static DataStorage GetOrCreateDataServices(Document doc)
    {
        return GetDataStorage(doc) ?? CreateDataService(doc);
    }

    private static Schema GetSchema()
    {
        var schema = Schema.Lookup(Guid);
        if (schema == null || !schema.IsValidObject)
        {
            schema = CreateSchema();
        }
        return schema;
    }

    public static Schema CreateSchema()
    {
        var builder = new SchemaBuilder(Guid);
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetWriteAccessLevel(AccessLevel.Public);
        builder.SetSchemaName("PasteCurb_ViewSettings");
        builder.AddSimpleField("railingTypeId", typeof(ElementId));
        builder.AddSimpleField("viewMode", typeof(int));
        builder.AddSimpleField("isBound", typeof(bool));
        return builder.Finish();
    }

    static bool CheckEntityIsValid(Entity json)
    {
        return json is not null && json.IsValid() && json.IsValidObject;
    }
}
