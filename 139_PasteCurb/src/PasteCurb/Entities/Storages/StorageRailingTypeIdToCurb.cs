/*
 * Keeps one railing type id on an element through Revit extensible storage, under a schema looked
 * up by GUID and built the first time it is missing. Set writes a new entity, Get reads the id
 * back, Clear deletes it, and IsSame checks it against the element's current type id.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PasteCurb.Entities.Storages;

public class StorageRailingTypeIdToCurb
{
    private static readonly Guid _serializationGuid = new("79EA7ED7-0ED3-440C-85F1-685E353C27DB");
    public static Guid Guid => _serializationGuid;

    private static Schema GetSchema()
    {
        var schema = Schema.Lookup(_serializationGuid);
        // A schema that is found but no longer valid is rebuilt as well, so callers always get a
        // usable schema.
        if (schema == null || !schema.IsValidObject) schema = CreateSchema();
        return schema;
    }

    private static Schema CreateSchema()
    {
        var builder = new SchemaBuilder(_serializationGuid);
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetWriteAccessLevel(AccessLevel.Public);
        builder.SetSchemaName("PasteCurb_StorageRailingTypeIdToCurb_SchemaName");
        builder.AddSimpleField("railingTypeId", typeof(ElementId));

        var schema = builder.Finish();
        return schema;
    }

    public static void Set(Element elem, ElementId id)
    {
        var json = new Entity(GetSchema());
        // SetEntity replaces any entity of this schema already on the element, so only the latest
        // id is kept.
        json.Set("railingTypeId", id);
        elem.SetEntity(json);
    }

    public static ElementId Get(Element elem)
    {
        var schema = GetSchema();
        var arrayEntity = elem.GetEntity(schema);
        // An element without a valid entity gives InvalidElementId, not an error.
        if (!CheckEntityIsValid(arrayEntity)) return ElementId.InvalidElementId;
        return arrayEntity.Get<ElementId>("railingTypeId");
    }

    public static void Clear(Element elem)
    {
        var schema = GetSchema();
        elem.DeleteEntity(schema);
    }

    public static bool IsSame(Element elem)
    {
        var schema = GetSchema();
        var arrayEntity = elem.GetEntity(schema);
        // A missing id counts as a match, so an element that was never tagged reports true.
        if (!CheckEntityIsValid(arrayEntity)) return true;

        var elementId = elem.GetTypeId();
        var railingTypeId = arrayEntity.Get<ElementId>("railingTypeId");
        return railingTypeId.Equals(elementId);
    }

    static bool CheckEntityIsValid(Entity json)
    {
        return json is not null && json.IsValid() && json.IsValidObject;
    }
}
