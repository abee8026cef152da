/*
 * Stamps an element with its own UniqueId in an Extensible Storage entity and later reports
 * whether the element's current UniqueId still equals the stamp. Set writes the stamp from the
 * element itself, SetToElem writes any given string and is what StorageMarkCurb.CopyToNewStorage
 * calls, Get reads it back, and Clear removes it.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PasteCurb.Entities.Storages;

public class StorageMarkCurbV2
{
    private static readonly Guid _guid = new Guid("ABEADB28-BCC6-4872-AA62-1A6CBEE1FFAF");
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
        schemaBuilder.AddSimpleField("linkedRailingIds", typeof(string));
        return schemaBuilder.Finish();
    }

    public static void Set(Element elem)
    {
        Entity entity = new Entity(CurrentSchema());
        entity.Set("linkedRailingIds", elem.UniqueId);
        elem.SetEntity(entity);
    }

    public static bool IsChanged(Element element)
    {
        Schema schema = CurrentSchema();
        Entity entity = element.GetEntity(schema);
        // Unstamped elements are reported as unchanged.
        if (!IsValid(entity)) return false;
        
        string elemId = entity.Get<string>("linkedRailingIds");
        // Ordinal comparison: a stamp equal to the element's UniqueId gives false, while an empty
        // stamp, as written when the old id no longer resolved, gives true for any element.
        return !element.UniqueId.Equals(elemId);
    }

    public static string Get(Element element)
    {
        Schema schema = CurrentSchema();
        Entity entity = element.GetEntity(schema);
        // Empty string both for no entity and for an empty stamp.
        if (!IsValid(entity)) return string.Empty;
        return entity.Get<string>("linkedRailingIds");
    }

    public static void Clear(Element elem)
    {
        Schema schema = CurrentSchema();
        elem.DeleteEntity(schema);
    }

    public static void SetToElem(Element element, string stringValue)
    {
        Entity entity = new Entity(CurrentSchema());
        entity.Set("linkedRailingIds", stringValue);
        element.SetEntity(entity);
    }
    
    private static bool IsValid(Entity entity)
    {
        return entity is not null && entity.IsValid() && entity.IsValidObject;
    }
}
