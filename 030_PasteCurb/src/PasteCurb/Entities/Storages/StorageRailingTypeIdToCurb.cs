/*
 * Records an ElementId in an Extensible Storage entity on an element and checks it against the
 * element's current type id. The field holds an ElementId directly, with no int or string
 * conversion, and CreateSchema is private, so the schema is only built through CurrentSchema.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PasteCurb.Entities.Storages;

public class StorageRailingTypeIdToCurb
{
    private static readonly Guid _guid = new Guid("148117D9-580E-47B8-BFBB-5BCC6050A5AC");
    public static Guid Guid => _guid;

    private static Schema CurrentSchema()
    {
        Schema schema = Schema.Lookup(_guid);
        if (schema is null || !schema.IsValidObject) schema = CreateSchema();
        return schema;
    }

    private static Schema CreateSchema()
    {
        SchemaBuilder schemaBuilder = new SchemaBuilder(_guid);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Application);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Application);
        schemaBuilder.SetSchemaName("RailingProfile");
        // ElementId is a supported field type, so Set and Get pass it without conversion.
        schemaBuilder.AddSimpleField("railingId", typeof(ElementId));
        return schemaBuilder.Finish();
    }

    public static void Set(Element elem, ElementId id)
    {
        Entity entity = new Entity(CurrentSchema());
        // Any id is accepted; IsSame treats the stored value as a type id.
        entity.Set("railingId", id);
        elem.SetEntity(entity);
    }

    public static ElementId Get(Element elem)
    {
        Schema schema = CurrentSchema();
        Entity entity = elem.GetEntity(schema);
        if (!IsValid(entity)) return ElementId.InvalidElementId;
        return entity.Get<ElementId>("railingId");
    }

    public static void Clear(Element elem)
    {
        Schema schema = CurrentSchema();
        elem.DeleteEntity(schema);
    }

    public static bool IsSame(Element elem)
    {
        Schema schema = CurrentSchema();
        Entity entity = elem.GetEntity(schema);
        // An element with no entity counts as the same, so only a recorded id that differs gives
        // false.
        if (!IsValid(entity)) return true;
        
        ElementId railingTypeId = entity.Get<ElementId>("railingId");
        ElementId actualRailingTypeId = elem.GetTypeId();

        // If the recorded id is 501 and GetTypeId now returns 502, the element's type has been
        // switched and the result is false.
        return railingTypeId.Equals(actualRailingTypeId);
    }

    private static bool IsValid(Entity entity)
    {
        return entity is not null && entity.IsValid() && entity.IsValidObject;
    }
}
