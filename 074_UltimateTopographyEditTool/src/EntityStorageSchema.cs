/*
 * Attaches an empty extensible-storage entity to an element, keyed by the fixed GUID in
 * _snoopSchemaGuid. GetSnoopSchema reuses the schema registered under that GUID, or builds a new
 * one when the lookup returns null or an invalid object.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class EntityStorageSchema : IElementIdentifier
{
    private readonly Guid _snoopSchemaGuid = new Guid(SnoopSchemaGUID);

    public Guid SchemaGuid => _snoopSchemaGuid;

    public void SetEntity(Element elemToSnoop)
    {
        var schema = GetSnoopSchema();
        var entity = new Entity(schema);
        elemToSnoop.SetEntity(entity);
    }

    private Schema GetSnoopSchema()
    {
        var schema = Schema.Lookup(_snoopSchemaGuid);
        return schema is null || !schema.IsValidObject ? CreateSnoopSchema() : schema;
    }

    private Schema CreateSnoopSchema()
    {
        var sb = new SchemaBuilder(_snoopSchemaGuid);
        // Read and write access are both public, and no fields are added, so each entity that
        // SetEntity writes carries no data.
        sb.SetReadAccessLevel(AccessLevel.Public);
        sb.SetWriteAccessLevel(AccessLevel.Public);
        sb.SetSchemaName(SnoopSchemaName);
        return sb.Finish();
    }
}
