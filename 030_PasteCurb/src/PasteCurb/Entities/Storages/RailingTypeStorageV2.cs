/*
 * Stores on a railing type the UniqueId of a profile element as a single string in an Extensible
 * Storage entity, and reads or deletes it again. Set resolves an ElementId in the railing type's
 * own document to get the UniqueId, whereas SetToElem takes the string directly and is what
 * RailingTypeStorage.CopyToNewStorage calls, possibly with an empty string.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PasteCurb.Entities.Storages;

public class RailingTypeStorageV2
{
    private static readonly Guid _guid = new Guid("066E9807-F49E-4595-9385-303ED3B0E1A5");
    public static Guid Guid => _guid;

    private static Schema CurrentSchema()
    {
        Schema schema = Schema.Lookup(_guid);
        if (schema is null || !schema.IsValidObject) schema = CreateSchema();
        return schema;
    }

    public static Schema CreateSchema()
    {
        SchemaBuilder schemaBuilder = new SchemaBuilder(_guid);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Application);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Application);
        schemaBuilder.SetSchemaName("RailingProfile");
        schemaBuilder.AddSimpleField("profileUniqueId", typeof(string));
        return schemaBuilder.Finish();
    }

    public static void Set(Element railingType, ElementId profileId)
    {
        Entity entity = new Entity(CurrentSchema());
        // The profile must exist in the railing type's document, since GetElement is called on
        // railingType.Document.
        entity.Set("profileUniqueId", railingType.Document.GetElement(profileId).UniqueId);
        railingType.SetEntity(entity);
    }

    public static string Get(Element railingType)
    {
        Schema schema = CurrentSchema();
        Entity entity = railingType.GetEntity(schema);
        // Null means no entity; an empty string means an entity was written without a resolvable
        // profile.
        if (!IsValid(entity)) return null;
        return entity.Get<string>("profileUniqueId");
    }

    public static void Clear(Element elem)
    {
        Schema schema = CurrentSchema();
        elem.DeleteEntity(schema);
    }

    public static void SetToElem(Element element, string stringValue)
    {
        Entity entity = new Entity(CurrentSchema());
        entity.Set("profileUniqueId", stringValue);
        element.SetEntity(entity);
    }
    
    private static bool IsValid(Entity entity)
    {
        return entity is not null && entity.IsValid() && entity.IsValidObject;
    }
}
