/*
 * Stores string values on Revit elements through extensible storage, under one schema that has ten
 * string fields. Every public call first resolves the schema through GetCommonSchema, which looks
 * it up by GUID, builds it when it is absent or stale, and stores it in the shared _commonSchema
 * field. Document-wide values live on a DataStorage element that carries this schema. Writing
 * creates that element when none exists. Reads swallow exceptions and return an empty string.
 * Writes let exceptions through and change the document, so they need an open transaction.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Linq;

internal static class SchemaStorage
{
    #region Private

    /// <summary>
    /// Cache that every public method reassigns before use, so it never outlives a schema reload.
    /// </summary>
    private static Schema _commonSchema;

    #endregion

    #region Variables

    private static Guid _schemaGuid = new Guid("d4d16871-cfc9-4c8a-9fdf-1ebf9906880d");
    private static Guid _docSchemaGuid = new Guid("9c6a59b0-48ac-4ad9-be26-39d1d769d1a4");

    #endregion

    #region Functions

    private static Schema GetCommonSchema()
    {
        _commonSchema = Schema.Lookup(_schemaGuid);
        // Lookup returns null when the schema is not yet registered in the session, and
        // IsValidObject catches a schema object that has gone stale.
        if (_commonSchema == null || _commonSchema.IsValidObject == false)
        {
            CreateSchema();
        }
        return _commonSchema;
    }

    private static void CreateSchema()
    {
        SchemaBuilder builder = new SchemaBuilder(_schemaGuid);
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetWriteAccessLevel(AccessLevel.Public);
        builder.SetSchemaName("SoftscapeArea.ExtensibleStorage");

        // Keys are "Field0" through "Field9". A key such as "Field10" names no field, so Get and
        // Set reject it.
        for (int i = 0; i < 10; i++)
        {
            builder.AddSimpleField("Field" + i.ToString(), typeof(string));
        }

        _commonSchema = builder.Finish();
    }

    /// <summary>
    /// Parse data
    /// </summary>
    public static string ReadValue(Element el, string key)
    {
        // Any failure, including an unknown key, ends as an empty string, the same result as an
        // element with no stored data.
        try
        {
            _commonSchema = GetCommonSchema();
            var ent = el.GetEntity(_commonSchema);
            // An element without data for the schema yields an entity that fails these checks
            // rather than null.
            if (IsEntityValid(ent) == false)
            {
                return string.Empty;
            }
            return ent.Get<string>(key);
        }
        catch
        {
        }
        return string.Empty;
    }

    /// <summary>
    /// Save data
    /// </summary>
    public static void WriteValue(Element el, string key, string sval)
    {
        _commonSchema = GetCommonSchema();
        var ent = el.GetEntity(_commonSchema);
        if (IsEntityValid(ent) == false)
        {
            // A fresh entity holds no values. SetEntity then attaches it, replacing any entity of
            // the same schema.
            ent = new Entity(_commonSchema);
        }

        ent.Set<string>(key, sval);
        el.SetEntity(ent);
    }

    /// <summary>
    /// Attaching an empty entity makes the element match CreateFilter before any value is written.
    /// </summary>
    internal static void EnsureEntity(Element el)
    {
        _commonSchema = GetCommonSchema();
        var ent = el.GetEntity(_commonSchema);
        if (IsEntityValid(ent) == false)
        {
            ent = new Entity(_commonSchema);
            el.SetEntity(ent);
        }
    }

    public static void DeleteEntity(Element el)
    {
        _commonSchema = GetCommonSchema();
        el.DeleteEntity(_commonSchema);
    }

    public static void WriteDocumentValue(Document doc, string key, string val)
    {
        WriteValue(GetOrCreateDataStorage(doc), key, val);
    }

    public static string ReadDocumentValue(Document doc, string key)
    {
        // Reading never creates a DataStorage, so a read does not modify the document.
        DataStorage ds = GetDataStorage(doc);
        if (ds == null)
        {
            return string.Empty;
        }
        return ReadValue(ds, key);
    }

    private static DataStorage GetOrCreateDataStorage(Document doc)
    {
        // When several DataStorage elements carry the schema, the first one the collector returns
        // is used.
        return GetDataStorage(doc) ?? CreateDataStorage(doc);
    }

    private static DataStorage CreateDataStorage(Document doc)
    {
        return DataStorage.Create(doc);
    }

    private static DataStorage GetDataStorage(Document doc)
    {
        return new FilteredElementCollector(doc)
            .OfClass(typeof(DataStorage))
            .WherePasses(new ExtensibleStorageFilter(_schemaGuid))
            .Cast<DataStorage>().FirstOrDefault();
    }
    public static ExtensibleStorageFilter CreateFilter()
    {
        return new ExtensibleStorageFilter(_schemaGuid);
    }

    private static bool IsEntityValid(Entity ent)
    {
        return ent != null && ent.IsValidObject && ent.IsValid() && ent.Schema != null;
    }

    #endregion
}
