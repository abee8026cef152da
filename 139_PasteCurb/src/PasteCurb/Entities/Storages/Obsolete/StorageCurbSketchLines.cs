/*
 * Tags every sketch line that depends on a railing with that railing's integer id, and moves those
 * tags into the UniqueId-based StorageCurbSketchLinesV2. Mark, Clear and IsMarked take the railing
 * and reach its sketch lines through GetSketchLineIds, which asks Revit for dependent elements
 * that pass FiltersFactory.RailingSketchLine. GetRailingId, CopyToNewStorage and CleanStorage work
 * on one sketch line at a time, reading or removing the tag stored on it. All access shares one
 * schema, fetched or built by GetSchema.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using PasteCurb.Common.Filters;

namespace PasteCurb.Entities.Storages.Obsolete
{
    /// <summary>
    ///     Not used anymore. Was substituted by <see cref="StorageCurbSketchLinesV2" />
    /// </summary>
    [Obsolete("Not used anymore. Was substituted by StorageCurbSketchLinesV2", false)]
    public class StorageCurbSketchLines : IObsoleteStorage
    {
        private static readonly Guid _schemaId = new Guid("c51f0941-e695-4d9c-8674-82561b1b5fde");
        public static Guid Guid => _schemaId;

        /// <summary>
        /// Reuses the schema registered under the GUID and builds it only when lookup gives null or
        /// a stale object.
        /// </summary>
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
            schemaBuilder.SetSchemaName("LinkedRailingSketchLines");

            schemaBuilder.AddSimpleField("RailingId", typeof(int));

            return schemaBuilder.Finish();
        }

        public static void Mark(Element railing)
        {
            Schema schema = GetSchema();
            // Each dependent sketch line gets its own entity, and all of them hold the same
            // railing id.
            foreach (Element elem in GetSketchLineIds(railing))
            {
                var workEntity = new Entity(schema);
                workEntity.Set("RailingId", railing.Id.IntegerValue);

                elem.SetEntity(workEntity);
            }
        }
        public static void Clear(Element railing)
        {
            Schema schema = GetSchema();
            // Removes the tag from the railing's current sketch lines only; lines no longer
            // dependent on it keep theirs.
            foreach (Element elem in GetSketchLineIds(railing))
            {
                elem.DeleteEntity(schema);
            }
        }

        public static ElementId GetRailingId(Element elem)
        {
            Schema schema = GetSchema();
            Entity entity = elem.GetEntity(schema);

            // Untagged lines give InvalidElementId rather than null.
            if (!IsValid(entity)) return ElementId.InvalidElementId;

            int i = entity.Get<int>("RailingId");
            return new ElementId(i);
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
            // True as soon as one dependent sketch line carries an entity of this schema; a
            // railing with no sketch lines gives false.
            return GetSketchLineIds(elem).Any(new ExtensibleStorageFilter(_schemaId).PassesFilter);
        }
        public Guid GetGuid()
        {
            return _schemaId;
        }
        /// <summary>
        /// Runs on a single sketch line and turns its stored railing id into that railing's
        /// UniqueId, or an empty string when the id no longer resolves.
        /// </summary>
        public void CopyToNewStorage(Element element)
        {
            Schema schema = GetSchema();
            Entity entity = element.GetEntity(schema);
            
            if (!IsValid(entity)) return;
            
            int id = entity.Get<int>("RailingId");

            Element fromDoc = element.Document.GetElement(new ElementId(id));
            string guid = fromDoc?.IsValidObject == true ? fromDoc.UniqueId : string.Empty;

            StorageCurbSketchLinesV2.SetToElem(element, guid);
        }
        public void CleanStorage(Element element)
        {
            Schema schema = GetSchema();
            element.DeleteEntity(schema);
        }

        private static bool IsValid(Entity entity)
        {
            return entity != null && entity.IsValid() && entity.IsValidObject;
        }
    }
}
