/*
 * Tags Revit elements with an empty extensible-storage entity of one fixed schema, and detects
 * that tag later. SetEntity looks the schema up by its GUID and builds it only if it is missing or
 * no longer valid; the built schema has public read and write access and no fields.
 * ElementContainsExtensibleStorage and CreateFilter both use one ExtensibleStorageFilter built for
 * the same GUID, which tagged elements pass.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ExtensibleStorageMarker : IFilterProvider2
{
    private readonly ExtensibleStorageFilter _modificationsFilter;
    private Guid _modificationSchemaId = new Guid(ServiceGuid.Guid);

    public ExtensibleStorageMarker()
    {
        _modificationsFilter = new ExtensibleStorageFilter(_modificationSchemaId);
    }

    public void SetEntity(Element element)
    {
        Entity createdEntity = new Entity(GetSchema());
        // Writing an entity modifies the element, so Revit requires an open transaction here.
        element.SetEntity(createdEntity);
    }
    private Schema GetSchema()
    {
        Schema schema = Schema.Lookup(_modificationSchemaId);
        if (schema is null || !schema.IsValidObject)
        {
            schema = CreateSchema();
        }
        return schema;
    }

    private Schema CreateSchema()
    {
        SchemaBuilder builder = new SchemaBuilder(_modificationSchemaId);
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetWriteAccessLevel(AccessLevel.Public);
        builder.SetSchemaName("Alti_Topography_Tools_Schema370");
        return builder.Finish();
    }

    public bool ElementContainsExtensibleStorage(Element element)
    {
        return _modificationsFilter.PassesFilter(element);
    }

    public ElementFilter CreateFilter()
    {
        return _modificationsFilter;
    }
}
