/*
 * Tags the sketch-line elements that depend on a railing with that railing's id, stored as an int,
 * so a sketch line can be traced back to its railing. GetCurbSketchElements finds those lines
 * through GetDependentElements filtered by FiltersFactory.RailingSketchLine; Mark, Clear and
 * IsMarked work on that set, while GetRailingId, CopyToNewStorage and CleanStorage act on the
 * single element passed in. CopyToNewStorage rewrites the value into StorageCurbSketchLinesV2 as
 * the railing's UniqueId and does not delete the old entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PasteCurb.Common;
using PasteCurb.Common.Filters;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PasteCurb.Entities.Storages.Obsolete;

[Obsolete("Not used anymore. Was substituted by StorageCurbSketchLinesV2")]
public class StorageCurbSketchLines: IObsoleteStorage
{
    private static readonly Guid _guid = new Guid("E28C056E-2792-40DE-8D17-ACAA1313CD0A");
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
        schemaBuilder.AddSimpleField("railingId", typeof(int));
        return schemaBuilder.Finish();
    }

    public static void Mark(Element railing)
    {
        Schema schema = CurrentSchema();

        // Every dependent sketch line gets its own new entity, and SetEntity replaces any earlier
        // entity of the same schema, so marking twice is harmless.
        foreach (Element curbSketchElement in GetCurbSketchElements(railing))
        {
            Entity entity = new Entity(schema);
            entity.Set("railingId", (int) railing.Id.Value);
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

    public static ElementId GetRailingId(Element elem)
    {
        Schema schema = CurrentSchema();
        Entity entity = elem.GetEntity(schema);
        // Returns InvalidElementId rather than null for an unmarked element, so callers must
        // compare against that sentinel.
        if (!IsValid(entity)) return ElementId.InvalidElementId;
        return new ElementId((long)entity.Get<int>("railingId"));
    }
    
    private static IEnumerable<Element> GetCurbSketchElements(Element element)
    {
        Document doc = element.Document;
        // The sequence is lazy, so each enumeration repeats the dependent-element query.
        return element.GetDependentElements(FiltersFactory.RailingSketchLine)
            .Select(doc.GetElement);
    }

    public static bool IsMarked(Element elem)
    {
        // True as soon as one dependent sketch line carries an entity of this GUID; a railing with
        // no sketch lines gives false.
        return GetCurbSketchElements(elem).Any(new ExtensibleStorageFilter(_guid).PassesFilter);
    }

    public Guid GetGuid() => _guid;

    public void CopyToNewStorage(Element element)
    {
        Schema schema = CurrentSchema();
        Entity entity = element.GetEntity(schema);
        if (!IsValid(entity)) return;
                
        int railingId = entity.Get<int>("railingId");
        // A stored id that resolves to no live element becomes an empty string in V2.
        Element railing = element.Document.GetElement(new ElementId(railingId));
        string railingUniqueId = railing?.IsValidObject == true
            ? railing.UniqueId
            : string.Empty;
        
        StorageCurbSketchLinesV2.SetToElem(element, railingUniqueId);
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
