/*
 * Marks each sketch-line element that depends on a railing with the railing's UniqueId, stored as
 * one string, and reads that back from a single sketch line. GetCurbSketchElements supplies the
 * dependent lines through GetDependentElements with FiltersFactory.RailingSketchLine; Mark, Clear
 * and IsMarked operate on that set, while GetRailingId and SetToElem act on one element. SetToElem
 * is the path StorageCurbSketchLines.CopyToNewStorage uses to write values carried over from the
 * int-based schema.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PasteCurb.Common;
using PasteCurb.Common.Filters;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PasteCurb.Entities.Storages;

public class StorageCurbSketchLinesV2
{
    private static readonly Guid _guid = new Guid("8BE4E260-1E85-47CB-9567-D7591F71391E");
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
        schemaBuilder.SetSchemaName("ParentRailingId");
        // This simple string field holds one railing UniqueId per element.
        schemaBuilder.AddSimpleField("linkedRailingIds", typeof(string));
        return schemaBuilder.Finish();
    }

    public static void Mark(Element railing)
    {
        Schema schema = CurrentSchema();

        foreach (Element curbSketchElement in GetCurbSketchElements(railing))
        {
            Entity entity = new Entity(schema);
            // Every dependent line gets the same value, overwriting any earlier mark.
            entity.Set("linkedRailingIds", railing.UniqueId);
            curbSketchElement.SetEntity(entity);
        }
    }

    public static void Clear(Element railing)
    {
        Schema schema = CurrentSchema();
        foreach (Element elem in GetCurbSketchElements(railing))
        {
            elem.DeleteEntity(schema);
        }
    }

    public static string GetRailingId(Element elem)
    {
        Schema schema = CurrentSchema();
        Entity entity = elem.GetEntity(schema);
        // Returns string.Empty for an unmarked element, and a value carried over from a missing
        // railing is also empty, so empty does not tell the two apart.
        if (!IsValid(entity)) return string.Empty;
        return entity.Get<string>("linkedRailingIds");
    }
    
    private static IEnumerable<Element> GetCurbSketchElements(Element element)
    {
        Document doc = element.Document;
        return element.GetDependentElements(FiltersFactory.RailingSketchLine)
            .Select(doc.GetElement);
    }

    public static bool IsMarked(Element elem)
    {
        // True if at least one dependent line carries an entity of this GUID; no lines gives
        // false.
        return GetCurbSketchElements(elem).Any(new ExtensibleStorageFilter(_guid).PassesFilter);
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
