/*
 * Stamps an element with its own UniqueId in extensible storage, so that a later mismatch shows
 * the stamp was made on a different element. Set writes the stamp and IsChanged compares it with
 * the element's current UniqueId. Get returns the stamp, or an empty string when there is none,
 * and SetToElem writes a given string, as migration from the old integer stamp does. All of them
 * use the schema from GetSchema.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using System;

namespace PasteCurb.Entities.Storages
{
    public class StorageMarkCurbV2
    {
        // Unique schema id.
        private static readonly Guid _schemaId = new Guid("b3e84eec-4fd2-4e93-ae91-9118f51c5a24");
        public static Guid Guid => _schemaId;

        /// <summary>
        /// Reuses the schema under the GUID and builds it only when lookup gives null or a stale
        /// object.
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
            schemaBuilder.SetSchemaName("CurbStorageData_V2");

            schemaBuilder.AddSimpleField("CurbGuid", typeof(string));

            return schemaBuilder.Finish();
        }

        public static void Set(Element elem)
        {
            var workEntity = new Entity(GetSchema());
            // SetEntity replaces any earlier stamp, so calling Set again re-stamps the element
            // with its own UniqueId.
            workEntity.Set("CurbGuid", elem.UniqueId);

            elem.SetEntity(workEntity);
        }

        /// <summary>
        /// An unstamped element gives false, meaning it is not reported as changed.
        /// </summary>
        public static bool IsChanged(Element element)
        {
            Schema schema = GetSchema();
            Entity entity = element.GetEntity(schema);

            if (!IsValid(entity)) return false;

            string i = entity.Get<string>("CurbGuid");

            // The match is exact and case-sensitive: a stamp copied from another element, or an
            // empty one from a failed migration, makes this true.
            return !element.UniqueId.Equals(i);
        }

        public static string Get(Element element)
        {
            Schema schema = GetSchema();
            Entity entity = element.GetEntity(schema);

            // An unstamped element gives an empty string rather than null.
            if (!IsValid(entity)) return string.Empty;

            return entity.Get<string>("CurbGuid");
        }

        public static void Clear(Element elem)
        {
            Schema schema = GetSchema();
            elem.DeleteEntity(schema);
        }

        /// <summary>
        /// Stores the value unchecked; it may differ from the element's own UniqueId, which
        /// IsChanged then reports as true.
        /// </summary>
        public static void SetToElem(Element element, string stringValue)
        {
            var workEntity = new Entity(GetSchema());
            workEntity.Set("CurbGuid", stringValue);

            element.SetEntity(workEntity);
        }

        private static bool IsValid(Entity entity)
        {
            return entity != null && entity.IsValid() && entity.IsValidObject;
        }
    }
}
