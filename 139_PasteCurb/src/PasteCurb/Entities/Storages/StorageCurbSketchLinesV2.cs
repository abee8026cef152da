/*
 * Tags every sketch line that depends on a railing with the railing's UniqueId, which holds steady
 * where integer ids may not. Mark, Clear and IsMarked take the railing and find its sketch lines
 * through GetSketchLineIds, which asks Revit for dependent elements that pass
 * FiltersFactory.RailingSketchLine. GetRailingId reads the tag from a single sketch line, and
 * SetToElem writes a given string onto one element, as migration from the old integer tags does.
 * GetSchema supplies the one shared schema.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using PasteCurb.Common.Filters;

namespace PasteCurb.Entities.Storages
{
    public class StorageCurbSketchLinesV2
    {
        private static readonly Guid _schemaId = new Guid("94e84f31-1c6d-4812-ab23-4aa094926601");
        public static Guid Guid => _schemaId;

        private static Schema GetSchema()
        {
            Schema schema = Schema.Lookup(_schemaId);
            if (schema == null || !schema.IsValidObject) schema = CreateSchema();

            return schema;
        }

        public static Schema CreateSchema()
        {
            var schemaBuilder = new SchemaBuilder(_schemaId);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetSchemaName("LinkedRailingSketchLines_V2");

            schemaBuilder.AddSimpleField("RailingGuid", typeof(string));

            return schemaBuilder.Finish();
        }

        public static void Mark(Element railing)
        {
            Schema schema = GetSchema();
            // Each dependent sketch line gets its own entity, and all of them hold the same
            // UniqueId.
            foreach (Element elem in GetSketchLineIds(railing))
            {
                var workEntity = new Entity(schema);
                workEntity.Set("RailingGuid", railing.UniqueId);

                elem.SetEntity(workEntity);
            }
        }
        public static void Clear(Element railing)
        {
            Schema schema = GetSchema();
            // Removes the tag from the railing's current dependents only.
            foreach (Element elem in GetSketchLineIds(railing))
            {
                elem.DeleteEntity(schema);
            }
        }

        public static string GetRailingId(Element elem)
        {
            Schema schema = GetSchema();
            Entity entity = elem.GetEntity(schema);

            // An untagged line gives an empty string, not null, so callers can test it with
            // string.IsNullOrEmpty or an empty-string compare.
            if (!IsValid(entity)) return string.Empty;

            return entity.Get<string>("RailingGuid");
        }
        /// <summary>
        /// Yields elements, not ids: each dependent id is resolved through the railing's document.
        /// </summary>
        private static IEnumerable<Element> GetSketchLineIds(Element element)
        {
            Document doc = element.Document;
            return element.GetDependentElements(FiltersFactory.RailingSketchLine).Select(doc.GetElement);
        }
        public static bool IsMarked(Element elem)
        {
            // True once any dependent sketch line carries an entity of this schema; no sketch
            // lines gives false.
            return GetSketchLineIds(elem).Any(new ExtensibleStorageFilter(_schemaId).PassesFilter);
        }
        public static void SetToElem(Element element, string stringValue)
        {
            var workEntity = new Entity(GetSchema());
            // Writes the value exactly as given, with no check that it names an existing railing.
            workEntity.Set("RailingGuid", stringValue);

            element.SetEntity(workEntity);
        }
        
        private static bool IsValid(Entity entity)
        {
            return entity != null && entity.IsValid() && entity.IsValidObject;
        }
    }
}
