/*
 * Stores one string per element in an extensible-storage entity of a fixed schema, and finds the
 * elements that carry it. Writes and GetValue create the schema the first time it is needed.
 * ReadValue only looks the schema up and never creates it, so it can run on documents that have
 * never seen this schema.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

internal sealed partial class ElementTextStorage : IElementFilterProvider
{
    private readonly ExtensibleStorageFilter filter;
    private readonly Guid schemaGUID = new Guid(TagSchema_ElementTextStorageGuid);

    public ElementTextStorage()
    {
        // The schemaGUID initializer runs before this constructor body, so the filter already
        // matches this schema.
        filter = new ExtensibleStorageFilter(GetGuid());
    }

    public Guid GetGuid()
    {
        return schemaGUID;
    }

    public ElementFilter GetFilter()
    {
        return filter;
    }

    public bool HasStorage(Element element)
    {
        return filter.PassesFilter(element);
    }

    /// <summary>
    /// Setting a new entity replaces any earlier entity of the same schema on the element, so the
    /// previous text is overwritten.
    /// </summary>
    public void SetElementValue(Element element, string value)
    {
        var entity = new Entity(GetSchema());
        entity.Set(TagSchema_ElementTextTag, value);
        element.SetEntity(entity);
    }

    private Schema GetSchema()
    {
        Schema schema = Schema.Lookup(schemaGUID);

        // Lookup returns null until a schema with this GUID has been built in the session, so the
        // first call builds it.
        if (schema == null || !schema.IsValidObject)
        {
            schema = CreateSchema();
        }
        return schema;
    }

    private Schema CreateSchema()
    {
        SchemaBuilder builder = new SchemaBuilder(schemaGUID);
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetWriteAccessLevel(AccessLevel.Public);
        builder.SetSchemaName(TagSchema_ElementTextStorageName);
        builder.AddSimpleField(TagSchema_ElementTextTag, typeof(string));
        return builder.Finish();
    }

    /// <summary>
    /// Returns null when the element has no valid entity, while ReadValue returns an empty string
    /// in that case.
    /// </summary>
    public string GetValue(Element element)
    {
        Schema schema = GetSchema();
        Entity entity = element.GetEntity(schema);
        if (entity == null || !entity.IsValidObject || !entity.IsValid())
        {
            return null;
        }
        return entity.Get<string>(TagSchema_ElementTextTag);
    }

    public string ReadValue(Element element)
    {
        Schema schema = Schema.Lookup(schemaGUID);
        // Any of these cases means nothing of this schema can exist yet, so an empty string is
        // returned without creating the schema.
        if (schema == null || !schema.IsValidObject || schema.GUID.Equals(Guid.Empty))
        {
            return string.Empty;
        }

        Entity entity = element.GetEntity(schema);
        if (!IsOwnEntity(entity))
        {
            return string.Empty;
        }
        return entity.Get<string>(TagSchema_ElementTextTag);
    }

    private bool IsOwnEntity(Entity entity)
    {
        if (entity != null && entity.IsValidObject)
        {
            return entity.SchemaGUID.Equals(schemaGUID);
        }
        return false;
    }
}
