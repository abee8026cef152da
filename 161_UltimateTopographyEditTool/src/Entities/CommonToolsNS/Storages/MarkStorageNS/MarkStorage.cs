/*
 * Marks Revit elements by attaching an entity of a fixed extensible storage schema and detects the
 * mark with a filter on that schema's GUID.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.MarkStorageNS;

public class MarkStorage : IMarkStorage
{
    private readonly Guid _guid = new Guid("33BC51CD-EFD5-4308-A0AE-FF8CA592C412");

    private readonly ExtensibleStorageFilter _filter;

    public Guid Guid => _guid;

    public MarkStorage()
    {
        _filter = new ExtensibleStorageFilter(Guid);
    }

    private Schema GetOrCreateSchema()
    {
        var schema = Schema.Lookup(_guid);
        // A schema that is missing or no longer valid is built again under the same GUID, with
        // public read and write access and no fields.
        if (schema is null || !schema.IsValidObject)
        {
            schema = CreateSchema();
        }
        return schema;
    }
    
    private Schema CreateSchema()
    {
        var schBuild = new SchemaBuilder(_guid);
        schBuild.SetReadAccessLevel(AccessLevel.Public);
        schBuild.SetWriteAccessLevel(AccessLevel.Public);
        schBuild.SetSchemaName("Marker");
        return schBuild.Finish();
    }
    
    public void Set(Element elem)
    {
        var ent = new Entity(GetOrCreateSchema());
        
        // Attaching the entity modifies the element, so the caller needs an open transaction.
        elem.SetEntity(ent);
    }

    public bool IsMarked(Element elem)
    {
        return _filter.PassesFilter(elem);
    }
}
