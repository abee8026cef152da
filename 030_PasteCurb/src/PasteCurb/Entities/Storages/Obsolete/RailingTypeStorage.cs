/*
 * Reads, writes and removes an Extensible Storage entity that holds a profile element's id as a
 * 32-bit int, and carries that value into RailingTypeStorageV2 as the profile's UniqueId. Every
 * accessor gets its schema from CurrentSchema, which looks it up by the fixed GUID and builds it
 * only when the lookup gives nothing usable. CopyToNewStorage writes the V2 entity but leaves this
 * one in place, so CleanStorage is the separate step that deletes it.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PasteCurb.Entities.Storages.Obsolete;

[Obsolete("Not used anymore. Was substituted by RailingTypeStorageV2")]
public class RailingTypeStorage : IObsoleteStorage
{
    /// <summary>
    /// Schema.Lookup and SchemaBuilder both key on this value, so changing it makes existing
    /// entities unreachable.
    /// </summary>
    private static readonly Guid _guid = new Guid("1151fa5d-06f4-4f9c-8c7d-782a54c5a242");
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
        schemaBuilder.AddSimpleField("profileElemId", typeof(int));
        return schemaBuilder.Finish();
    }

    public static void Set(Element railingType, ElementId profileId)
    {
        Entity entity = new Entity(CurrentSchema());
        // The field is declared as int, while ElementId.Value is a long, hence the narrowing cast.
        entity.Set("profileElemId", (int) profileId.Value);
        railingType.SetEntity(entity);
    }

    public static ElementId? Get(Element railingType)
    {
        Schema schema = CurrentSchema();
        Entity entity = railingType.GetEntity(schema);
        // Returns null when the element carries no entity of this schema.
        if (!entity.IsValid()) return null;
        return new ElementId((long)entity.Get<int>("profileElemId"));
    }

    public static void Clear(Element elem)
    {
        Schema schema = CurrentSchema();
        elem.DeleteEntity(schema);
    }
    
    public Guid GetGuid() => _guid;

    public void CopyToNewStorage(Element element)
    {
        Schema schema = CurrentSchema();
        Entity entity = element.GetEntity(schema);
        if (!IsValid(entity)) return;
                
        int profileId = entity.Get<int>("profileElemId");
        // If the stored id no longer resolves to a live element, an empty string is written to V2,
        // so the element still gets a V2 entity.
        Element profile = element.Document.GetElement(new ElementId(profileId));
        string profileUniqueId = profile?.IsValidObject == true
            ? profile.UniqueId
            : string.Empty;
        
        RailingTypeStorageV2.SetToElem(element, profileUniqueId);
    }

    public void CleanStorage(Element element)
    {
        Schema schema = CurrentSchema();
        element.DeleteEntity(schema);
    }

    private bool IsValid(Entity entity)
    {
        return entity is not null && entity.IsValid() && entity.IsValidObject;
    }
}
