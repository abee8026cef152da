/*
 * Stores one line-style ElementId in Revit extensible storage, either on a document-wide
 * DataStorage element or on a single view. Every read and write first goes through
 * GetOrCreateSchema, which reuses the schema registered under _guid or builds it. Document writes
 * reuse the DataStorage element that already carries an entity of this schema, or create one, so
 * they need an open transaction. Reads return InvalidElementId when no valid entity is found.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace RevitSectionPropertyLines.Entities.Storage.LineStyleStorageNS;

public class LineStyleStorage
{
    /// <summary>
    /// Identifies the schema; GetFromDocument and the section-view updater's trigger filter select
    /// elements by it.
    /// </summary>
    private static readonly Guid _guid = new Guid("cbbbd996-31e5-4187-9b13-deb4f81528aa");

    public static Guid Guid => _guid;

    private static Schema GetOrCreateSchema()
    {
        // Lookup returns null while no schema with this GUID is registered; a schema object that
        // is no longer valid is rebuilt too.
        var schema = Schema.Lookup(_guid);
        if (schema == null || !schema.IsValidObject)
        {
            schema = CreateSchema();
        }

        return schema;
    }

    public static Schema CreateSchema()
    {
        // Must equal _guid, or Lookup in GetOrCreateSchema would never find the schema built here.
        var guid = new Guid("cbbbd996-31e5-4187-9b13-deb4f81528aa");
        var schemaBuilder = new SchemaBuilder(guid);

        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);

        schemaBuilder.SetSchemaName("SectionPropertyLinesLineStyle");

        schemaBuilder.AddSimpleField("lineStyleStorage",
            typeof(ElementId));

        return schemaBuilder.Finish();
    }

    public static ElementId GetFromDoc(Document doc)
    {
        var schema = GetOrCreateSchema();
        // If no DataStorage carries the entity yet, the null-conditional yields null and the
        // method returns InvalidElementId.
        var entity = GetFromDocument(doc)?.GetEntity(schema);

        if (entity == null || !entity.IsValid())
        {
            return ElementId.InvalidElementId;
        }

        return entity.Get<ElementId>("lineStyleStorage");
    }

    public static void SetToDoc(Document doc, ElementId lineStyleId)
    {
        var schema = GetOrCreateSchema();
        var dataStorage = GetOrCreateDataStorage(doc);
        var entity = new Entity(schema);

        entity.Set<ElementId>("lineStyleStorage", lineStyleId);

        // Setting an entity of the same schema replaces the previous one, so only the latest id is
        // kept.
        dataStorage.SetEntity(entity);
    }

    public static void SetToView(View view, ElementId lineStyleId)
    {
        var entity = new Entity(GetOrCreateSchema());

        entity.Set<ElementId>("lineStyleStorage", lineStyleId);

        view.SetEntity(entity);
    }

    public static ElementId GetFromView(View view)
    {
        var schema = GetOrCreateSchema();
        var entity = view?.GetEntity(schema);

        if (entity == null || !entity.IsValid())
        {
            return ElementId.InvalidElementId;
        }

        return entity.Get<ElementId>("lineStyleStorage");
    }

    private static DataStorage GetOrCreateDataStorage(Document doc)
    {
        // Reuses the first matching storage element so repeated writes add no new DataStorage
        // elements.
        return GetFromDocument(doc) ?? CreateInDocument(doc);
    }

    private static DataStorage GetFromDocument(Document doc)
    {
        return new FilteredElementCollector(doc)
            .OfClass(typeof(DataStorage))
            .WherePasses(new ExtensibleStorageFilter(_guid))
            .Cast<DataStorage>()
            .FirstOrDefault();
    }

    private static DataStorage CreateInDocument(Document doc)
    {
        return DataStorage.Create(doc);
    }

    /// <summary>
    /// Calls GetOrCreateSchema so a registered schema is reused; the element must still be modifiable,
    /// since deleting an entity is a document change.
    /// </summary>
    public static void DeleteEntity(Element element)
    {
        var schema = GetOrCreateSchema();
        element.DeleteEntity(schema);
    }
}
