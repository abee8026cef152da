/*
 * Links a parent element to a list of child elements by storing the children's UniqueIds as a
 * string array in an Extensible Storage entity on the parent. LinkElements builds that list from
 * Element objects, while SetToElem writes a ready list of strings as given. GetLinkedElementsId
 * gives an empty list instead of null when no entity is present, and both Clear overloads skip
 * null elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PasteCurb.Entities.Storages;

public class RailingToOpeningIdentityStorageV2
{
    private static readonly Guid _guid = new Guid("7A356129-9575-4C5D-9391-870136776076");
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
        schemaBuilder.SetSchemaName("OpeningIdentity");
        // An array field, so Set and Get go through IList<string>.
        schemaBuilder.AddArrayField("linkedRailingIds", typeof(string));
        return schemaBuilder.Finish();
    }
    
    public static void LinkElements(Element parentElem, IList<Element> childElements)
    {
        Entity entity = new Entity(CurrentSchema());
        // Order of childElements is kept and duplicates are not removed.
        IList<string> elemIdsAsString = childElements.Select(elem => elem.UniqueId).ToList();
        entity.Set("linkedRailingIds", elemIdsAsString);
        // Each call replaces the whole stored list; nothing is appended.
        parentElem.SetEntity(entity);
    }

    public static IList<string> GetLinkedElementsId(Element elem)
    {
        Schema schema = CurrentSchema();
        Entity entity = elem.GetEntity(schema);
        if (!IsValid(entity)) return new List<string>();
        return entity.Get<IList<string>>("linkedRailingIds");
    }

    public static void Clear(Element elem)
    {
        Schema schema = CurrentSchema();
        // The null-conditional makes a null element a no-op.
        elem?.DeleteEntity(schema);
    }

    public static void Clear(IEnumerable<Element> elems)
    {
        Schema schema = CurrentSchema();
        foreach (Element elem in elems)
        {
            elem?.DeleteEntity(schema);
        }
    }

    public static void SetToElem(Element element, IList<string> stringValues)
    {
        Entity entity = new Entity(CurrentSchema());
        entity.Set("linkedRailingIds", stringValues);
        element.SetEntity(entity);
    }

    private static bool IsValid(Entity entity)
    {
        return entity is not null && entity.IsValid() && entity.IsValidObject;
    }
}
