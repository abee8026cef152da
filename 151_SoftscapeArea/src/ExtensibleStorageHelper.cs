/*
 * Stores string values in Revit extensible storage under one fixed schema id, either on a given
 * element or on a DataStorage element that holds document-wide values. Every read and write first
 * resolves the schema through GetSchema, which builds the schema when Revit has none registered,
 * and each call overwrites the static _schema field. Document writes reuse the first DataStorage
 * that carries the schema and create one otherwise, while document reads never create one.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Linq;

internal static class ExtensibleStorageHelper
{
    private static Schema _schema = null;

    private static Guid _schemaId = new Guid("C10F1AC1-F126-45D7-9E95-3D424EACE3A8");

    /// <summary>
    /// Looks the schema up by id on every call and rebuilds it only when that lookup is null or is
    /// no longer a valid object.
    /// </summary>
    private static Schema GetSchema()
    {
        _schema = Schema.Lookup(_schemaId);

        if (_schema == null || !_schema.IsValidObject)
        {
            SetupSchema();
        }

        return _schema;
    }

    private static void SetupSchema()
    {
        var schemaBuilder = new SchemaBuilder(_schemaId);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("RevitAreaPluginApplication");

        // Defines ten string fields, staringValue0 through staringValue9, and every fieldName
        // passed to the read and write methods must be one of these for Get and Set to work.
        for (int i = 0; i < 10; i++)
        {
            schemaBuilder.AddSimpleField("staringValue" + i.ToString(), typeof(string));
        }

        _schema = schemaBuilder.Finish();
    }

    /// <summary>
    /// Returns an empty string when the element has no valid entity for this schema, and also when
    /// any exception is thrown, such as for an unknown field name.
    /// </summary>
    public static string ReadValue(Autodesk.Revit.DB.Element element, string fieldName)
    {
        try
        {
            _schema = GetSchema();
            var entity = element.GetEntity(_schema);

            if (!IsValidEntity(entity))
            {
                return string.Empty;
            }

            return entity.Get<string>(fieldName);
        }
        catch
        {
        }

        return string.Empty;
    }

    /// <summary>
    /// Creates a new entity when the element has none, sets the field and writes the entity back.
    /// Exceptions are not caught here, and because the element is changed, Revit requires an open
    /// transaction.
    /// </summary>
    public static void WriteValue(Autodesk.Revit.DB.Element element, string fieldName, string value)
    {
        _schema = GetSchema();

        var entity = element.GetEntity(_schema);

        if (!IsValidEntity(entity))
        {
            entity = new Entity(_schema);
        }

        entity.Set<string>(fieldName, value);
        element.SetEntity(entity);
    }

    public static void WriteDocumentValue(Autodesk.Revit.DB.Document doc, string fieldName, string value)
    {
        // May call DataStorage.Create, which adds an element to the document, so this also needs
        // an open transaction.
        WriteValue(GetDataStorage(doc), fieldName, value);
    }

    public static string ReadDocumentValue(Autodesk.Revit.DB.Document doc, string fieldName)
    {
        // When no DataStorage carries the schema, an empty string is returned and no storage is
        // created.
        var dataStorage = GetDataStorageGlobal(doc);

        if (dataStorage == null)
        {
            return string.Empty;
        }

        return ReadValue(dataStorage, fieldName);
    }

    private static Autodesk.Revit.DB.ExtensibleStorage.DataStorage GetDataStorage(Autodesk.Revit.DB.Document doc)
    {
        return GetDataStorageGlobal(doc) ?? GetDataStorageLocal(doc);
    }

    private static Autodesk.Revit.DB.ExtensibleStorage.DataStorage GetDataStorageLocal(Autodesk.Revit.DB.Document doc)
    {
        return Autodesk.Revit.DB.ExtensibleStorage.DataStorage.Create(doc);
    }

    private static Autodesk.Revit.DB.ExtensibleStorage.DataStorage GetDataStorageGlobal(Autodesk.Revit.DB.Document doc)
    {
        return new Autodesk.Revit.DB.FilteredElementCollector(doc)
                        .OfClass(typeof(Autodesk.Revit.DB.ExtensibleStorage.DataStorage))
                        .WherePasses(new ExtensibleStorageFilter(_schemaId))
                        .Cast<Autodesk.Revit.DB.ExtensibleStorage.DataStorage>()
                        .FirstOrDefault();
    }

    public static ExtensibleStorageFilter CreateFilter()
    {
        return new ExtensibleStorageFilter(_schemaId);
    }

    private static bool IsValidEntity(Entity entity)
    {
        return entity != null
                && entity.IsValidObject
                && entity.IsValid()
                && entity.Schema != null;
    }
}
