/*
 * Marks Revit elements by attaching an empty extensible-storage entity under one fixed schema
 * GUID, and recognizes marked elements with an ExtensibleStorageFilter built on that same GUID.
 * Mark fetches or registers the schema first, then sets the entity. IsMarked and GetFilter reuse
 * the single filter built in the constructor.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.CadFakeElementStorageNS;

internal class CadFakeElementStorage : ICadFakeElementStorage
{
    private readonly ExtensibleStorageFilter _filter;
    private Guid _guid = new("39F8F263-C2EA-43B7-A162-EC950E1EF109");
    
    public CadFakeElementStorage() =>
        _filter = new ExtensibleStorageFilter(_guid);

    public void Mark(Element element)
    {
        Entity entity = new(GetOrCreateSchema());
        // SetEntity changes the document, so Mark must be called inside an open transaction.
        element.SetEntity(entity);
    }

    private Schema GetOrCreateSchema()
    {
        Schema schema = Schema.Lookup(_guid);
        // Lookup returns null while no schema with this GUID is registered in the session, so the
        // first Mark creates it.
        if (schema == null || !schema.IsValidObject)
            schema = CreateSchema();

        return schema;
    }

    private Schema CreateSchema()
    {
        SchemaBuilder schemaBuilder = new(_guid);

        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("CadFakeElementStorage");

        return schemaBuilder.Finish();
    }

    public bool IsMarked(Element element) => _filter.PassesFilter(element);

    public ElementFilter GetFilter() => _filter;
}
