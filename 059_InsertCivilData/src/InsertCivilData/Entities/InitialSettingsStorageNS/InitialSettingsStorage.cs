/*
 * Persists InitialSettings in a document through Revit extensible storage. A schema with a fixed
 * GUID holds both enums as ints, and the entity lives on a DataStorage element. Set finds the
 * first DataStorage carrying a valid entity of the schema, or creates one, and overwrites its
 * entity. Get reads that element back, or returns the defaults when none exists. Set modifies the
 * document, so it needs an open transaction.
 */
using System.Linq;
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace InsertCivilData.Entities.InitialSettingsStorageNS;

internal class InitialSettingsStorage : IInitialSettingsStorage
{
    private readonly Guid _guid = new("d11f0bcf-688f-4c4c-b552-899c8b04374b");

    public InitialSettingsStorage()
    {
    }

    private Schema GetOrCreateSchema()
    {
        var schema = Schema.Lookup(_guid);

        // The schema is built only when the GUID is not yet registered.
        if (schema is null || !schema.IsValidObject)
        {
            schema = CreateSchema();
        }

        return schema;
    }

    private Schema CreateSchema()
    {
        var builder = new SchemaBuilder(_guid);
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetWriteAccessLevel(AccessLevel.Public);

        builder.SetSchemaName("InitialSettingsStorageSchema");

        // Field names come from the Field enum members, so renaming those members stops reading
        // data already stored under this GUID.
        builder.AddSimpleField(nameof(Field.CoordinateSystem), typeof(int));
        builder.AddSimpleField(nameof(Field.DisplayStyle), typeof(int));

        var schema = builder.Finish();
        return schema;
    }

    public void Set(Document doc, InitialSettings settings)
    {
        var schema = GetOrCreateSchema();

        var element = GetOrCreateDataStorage(doc, schema);
        var entity = new Entity(schema);

        entity.Set(nameof(Field.CoordinateSystem), (int)settings.CoordinateSystem);
        entity.Set(nameof(Field.DisplayStyle), (int)settings.DisplayStyle);

        element.SetEntity(entity);
    }

    private Element GetOrCreateDataStorage(Document doc, Schema schema)
    {
        var storage = GetDataStorage(doc, schema) ?? CreateDataStorage(doc, schema);
        return storage;
    }

    private Element GetDataStorage(Document doc, Schema schema)
    {
        // When several DataStorage elements carry this schema, the first one the collector yields
        // wins.
        var dataStorage = new FilteredElementCollector(doc)
            .OfClass(typeof(DataStorage))
            .FirstOrDefault(x => x.GetEntity(schema).IsValid());

        return dataStorage;
    }

    private Element CreateDataStorage(Document doc, Schema schema)
    {
        var dataStorage = DataStorage.Create(doc);
        var entity = new Entity(schema);
        dataStorage.SetEntity(entity);
        return dataStorage;
    }

    public InitialSettings Get(Document doc)
    {
        var schema = GetOrCreateSchema();
        var element = GetDataStorage(doc, schema);

        if (element is null)
        {
            return InitialSettings.CreateDefault();
        }

        var entity = element.GetEntity(schema);

        // Stored ints are cast back to the enums without range checks.
        var coordinateSystem = (Common.CoordinateSystem)entity.Get<int>(nameof(Field.CoordinateSystem));
        var displayStyle = (DisplayStyle)entity.Get<int>(nameof(Field.DisplayStyle));

        var toRet = new InitialSettings
        {
            CoordinateSystem = coordinateSystem,
            DisplayStyle = displayStyle
        };

        return toRet;
    }

    private enum Field
    {
        CoordinateSystem,
        DisplayStyle
    }
}
