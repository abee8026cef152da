/*
 * Marks elements by writing each element's own UniqueId into an extensible-storage entity of a
 * fixed schema, and tests elements for that mark. The schema is found by its GUID or built on
 * first use, with one string field.
 */
#region Namespaces

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

#endregion

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class UniqueIdStorage : IElementTagger
{
    private readonly ExtensibleStorageFilter _filter;
    private System.Guid SchemaGuid = new System.Guid(StringDecoder.xy(-934433077));

    public UniqueIdStorage()
    {
        _filter = new ExtensibleStorageFilter(SchemaGuid);
    }

    private Schema GetOrCreateSchema()
    {
        return FindSchema() ?? CreateSchema();
    }

    private Schema CreateSchema()
    {
        var builder = new SchemaBuilder(SchemaGuid);
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetWriteAccessLevel(AccessLevel.Public);
        builder.SetSchemaName(StringDecoder.xy(-934432996));
        builder.AddSimpleField(StringDecoder.xy(-934432939), typeof(string));
        return builder.Finish();
    }

    private Schema FindSchema()
    {
        var schema = Schema.Lookup(SchemaGuid);

        return IsValidSchema(schema) ? schema : null;
    }

    private bool IsValidSchema(Schema schema)
    {
        return schema?.IsValidObject == true && !schema.GUID.Equals(System.Guid.Empty);
    }

    public void StoreUniqueId(Element element)
    {
        var entity = new Entity(GetOrCreateSchema());
        // This must run inside an open transaction. A previous entity of this schema on the
        // element is replaced.
        entity.Set(StringDecoder.xy(-934432939), element.UniqueId);
        element.SetEntity(entity);
    }

    public bool MatchesFilter(Element element)
    {
        // An element passes whenever it carries any entity of this schema; the stored id is not
        // compared with the element's current UniqueId.
        return _filter.PassesFilter(element);
    }
}
