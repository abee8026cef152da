/*
 * Stamps an element with its own integer id in extensible storage, so that a later mismatch
 * between the stamp and the current id can be detected. Set writes the stamp, IsChanged and Get
 * read it, and Clear or CleanStorage remove it. CopyToNewStorage carries the stamp into
 * StorageMarkCurbV2 by resolving the stored id in the element's document and writing that
 * element's UniqueId, or an empty string when nothing resolves. Each operation fetches the one
 * schema through GetSchema, which builds it when it is not yet registered.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PasteCurb.Entities.Storages.Obsolete
{
    /// <summary>
    ///     Not used anymore. Was substituted by <see cref="StorageMarkCurbV2" />
    /// </summary>
    [Obsolete("Not used anymore. Was substituted by StorageMarkCurbV2", false)]
    public class StorageMarkCurb : IObsoleteStorage
    {
        // Unique schema id.
        private static readonly Guid _schemaId = new Guid("a84e5c4d-55dc-49b2-8f76-5b07b4625510");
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
            schemaBuilder.SetSchemaName("CurbStorageData");

            schemaBuilder.AddSimpleField("CurbId", typeof(int));

            return schemaBuilder.Finish();
        }

        public static void Set(Element elem)
        {
            var workEntity = new Entity(GetSchema());
            workEntity.Set("CurbId", elem.Id.IntegerValue);

            // SetEntity replaces any earlier stamp, so calling Set again re-stamps with the
            // current id.
            elem.SetEntity(workEntity);
        }
        /// <summary>
        /// Example: a stamp of 4100 on an element whose id is now 5230 gives true; an unstamped
        /// element gives false.
        /// </summary>
        public static bool IsChanged(Element element)
        {
            Schema schema = GetSchema();
            Entity entity = element.GetEntity(schema);

            if (!IsValid(entity)) return false;

            int i = entity.Get<int>("CurbId");

            return element.Id.IntegerValue != i;
        }
        public static ElementId Get(Element element)
        {
            Schema schema = GetSchema();
            Entity entity = element.GetEntity(schema);

            // Unstamped elements give InvalidElementId.
            if (!IsValid(entity)) return ElementId.InvalidElementId;

            int i = entity.Get<int>("CurbId");

            return new ElementId(i);
        }
        public static void Clear(Element elem)
        {
            Schema schema = GetSchema();
            elem.DeleteEntity(schema);
        }
        public Guid GetGuid()
        {
            return _schemaId;
        }
        /// <summary>
        /// The stored id may point to another element, and its UniqueId is what gets written, not
        /// the UniqueId of the element being migrated.
        /// </summary>
        public void CopyToNewStorage(Element element)
        {
            Schema schema = GetSchema();
            Entity entity = element.GetEntity(schema);
            
            if (!IsValid(entity)) return;
            
            int id = entity.Get<int>("CurbId");

            Element fromDoc = element.Document.GetElement(new ElementId(id));
            string guid = fromDoc?.IsValidObject == true ? fromDoc.UniqueId : string.Empty;

            StorageMarkCurbV2.SetToElem(element, guid);
        }
        /// <summary>
        /// Removes only the old entity; call it after CopyToNewStorage so the stamp is not lost.
        /// </summary>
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
