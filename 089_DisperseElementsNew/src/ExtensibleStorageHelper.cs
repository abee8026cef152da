/*
 * Stores and reads string values through a Revit extensible-storage schema with ten public string
 * fields, StorageValue0 to StorageValue9, either on any element or on a DataStorage element that
 * stands for the whole document. Every read and write first gets the schema from GetSchemaBd,
 * which looks it up by GUID and builds it on first use. The document variants find the DataStorage
 * carrying that schema, then hand it to the element variants. Keys must be one of the ten field
 * names.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Linq;

namespace DisperseElementsNew.Common; // 047_PluginLib holds another ExtensibleStorageHelper, which 040 names through its namespace

internal static class ExtensibleStorageHelper
{
    private static Schema _schema;
    private static Guid _schemaGuid = new Guid("233b1bd5-4dbf-4ccf-8c0c-7cd2c5dd9f33");
    private static Guid _dataStorageGuid = new Guid("B32B8579-15C1-4277-B159-84DA41DA2838");

    /// <summary>
    /// Schema.Lookup returns null while the schema is not yet registered in the session;
    /// CreateSchema then builds it and sets _schema as a side effect.
    /// </summary>
    private static Schema GetSchemaBd()
    {
        _schema = Schema.Lookup(_dataStorageGuid);
        if (_schema == null || !_schema.IsValidObject)
            ExtensibleStorageHelper.CreateSchema();
        return _schema;
    }

    private static void CreateSchema()
    {
        SchemaBuilder schemaBuilder = new SchemaBuilder(_dataStorageGuid);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("DataStorageSchema");
        for (int i = 0; i < 10; ++i)
            schemaBuilder.AddSimpleField("StorageValue" + i.ToString(), typeof(string));
        _schema = schemaBuilder.Finish();
    }

    public static string ReadEntityString(Element host, string key)
    {
        // Any exception, such as a key that names no field, is caught and returned as an empty
        // string, so callers cannot tell missing data from a failure.
        try
        {
            _schema = GetSchemaBd();
            var entity = host.GetEntity(_schema);
            // GetEntity still returns an entity when the host holds no data for the schema, but
            // that entity fails IsValid, so the read returns empty instead of throwing.
            bool failed = !IsValidEntity(entity);
            if (failed)
            {
                return string.Empty;
            }
            return entity.Get<string>((key));
        }
        catch
        {
            return string.Empty;
        }
    }

    public static void WriteEntityString(Element host, string key, string value)
    {
        Transaction transaction = new Transaction(host.Document);
        // A transaction is started only when none is open, and it is committed below only if this
        // method started it, so a caller already inside a transaction keeps control of it.
        if (!host.Document.IsModifiable)
            transaction.Start("WriteValueToElement");
        _schema = GetSchemaBd();
        var entity = host.GetEntity(_schema);
        bool failed = !IsValidEntity(entity);
        // An existing entity is updated in place, so the other nine fields keep their values; a
        // fresh entity starts with only this key set.
        if (failed)
            entity = new Entity(_schema);
        entity.Set<string>((key), value);
        host.SetEntity(entity);
        bool started = transaction.HasStarted();
        if (started)
        {
            transaction.Commit();
        }
    }
    public static void WriteDocumentString(Document document, string key, string value)
    {
        var storage = GetOrCreateDataStorage(document);
        WriteEntityString(storage, key, value);
    }
    public static string ReadDocumentString(Document document, string key)
    {
        DataStorage storage = FindDataStorage(document);
        string str;
        bool notNewNow = storage != null;
        if (notNewNow)
            str = ReadEntityString(storage, key);
        else
            str = string.Empty;
        return str;
    }
    private static DataStorage GetOrCreateDataStorage(Document document)
    {
        DataStorage t = FindDataStorage(document) ?? CreateDataStorage(document);
        return t;
    }

    private static DataStorage CreateDataStorage(Document document)
    {
        DataStorage dataStorage = DataStorage.Create(document);
        return dataStorage;
    }
    private static DataStorage FindDataStorage(Document document)
    {
        var storage = new FilteredElementCollector(document).OfClass(typeof(DataStorage))
           .WherePasses(new ExtensibleStorageFilter(_dataStorageGuid))
           .Cast<DataStorage>()
           .FirstOrDefault<DataStorage>();
        return storage;
    }
    private static bool IsValidEntity(Entity entity)
    {
        bool a = entity != null && entity.IsValidObject &&
              entity.IsValid() &&
              entity.Schema != null;
        return a;
    }
}
