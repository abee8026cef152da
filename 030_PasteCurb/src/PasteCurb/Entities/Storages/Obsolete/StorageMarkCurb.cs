/*
 * Stamps an element with its own id in an Extensible Storage entity, so a later check can tell
 * whether the element's id still equals the stamp. Set writes the current id, IsChanged compares
 * the stored value with the present one, and Get returns the stored id or InvalidElementId.
 * CopyToNewStorage resolves the stored id to an element and writes that element's UniqueId into
 * StorageMarkCurbV2, leaving the old entity for CleanStorage to delete.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PasteCurb.Entities.Storages.Obsolete;

[Obsolete("Not used anymore. Was substituted by StorageMarkCurbV2")]
public class StorageMarkCurb : IObsoleteStorage
{
    private static readonly Guid _guid = new Guid("1D82F2E2-F43D-485D-BF02-8E66C9A0B382");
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
        schemaBuilder.SetSchemaName("ExportedElemMark");
        schemaBuilder.AddSimpleField("railingId", typeof(int));
        return schemaBuilder.Finish();
    }

    public static void Set(Element elem)
    {
        Entity entity = new Entity(CurrentSchema());
        // The value stored is the id of the element being stamped itself.
        entity.Set("railingId", (int) elem.Id.Value);
        elem.SetEntity(entity);
    }

    public static bool IsChanged(Element element)
    {
        Schema schema = CurrentSchema();
        Entity entity = element.GetEntity(schema);
        // An element that was never stamped counts as unchanged.
        if (!IsValid(entity)) return false;
        
        int elemId = entity.Get<int>("railingId");
        // Compared as int: with a stored 1200 and a current id of 1350 the result is true; equal
        // values give false.
        return (int) element.Id.Value != elemId;
    }

    public static ElementId Get(Element element)
    {
        Schema schema = CurrentSchema();
        Entity entity = element.GetEntity(schema);
        if (!IsValid(entity)) return ElementId.InvalidElementId;
        return new ElementId((long)entity.Get<int>("railingId"));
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
                
        int elemId = entity.Get<int>("railingId");
        // An id that resolves to no live element yields an empty string in V2.
        Element elem = element.Document.GetElement(new ElementId(elemId));
        string elemUniqueId = elem?.IsValidObject == true
            ? elem.UniqueId
            : string.Empty;
        
        StorageMarkCurbV2.SetToElem(element, elemUniqueId);
    }

    public void CleanStorage(Element element)
    {
        Schema schema = CurrentSchema();
        element.DeleteEntity(schema);
    }    

    private static bool IsValid(Entity entity)
    {
        return entity is not null && entity.IsValid() && entity.IsValidObject;
    }
}
