/*
 * Keeps, on a railing type element, the integer id of a profile element in Revit extensible
 * storage, and moves that record into the string-based RailingTypeStorageV2. Every read and write
 * goes through GetSchema, which reuses the schema registered under the fixed GUID or builds it
 * when none is found. CopyToNewStorage reads the stored integer, resolves it in the element's own
 * document, and writes the result's UniqueId, or an empty string when nothing resolves, through
 * RailingTypeStorageV2.SetToElem. CleanStorage removes only the old entity, so it must run after
 * CopyToNewStorage or the link is lost.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;

namespace PasteCurb.Entities.Storages.Obsolete
{
    /// <summary>
    ///     Not used anymore. Was substituted by <see cref="RailingTypeStorageV2" />
    /// </summary>
    [Obsolete("Not used anymore. Was substituted by RailingTypeStorageV2", false)]
    public class RailingTypeStorage : IObsoleteStorage
    {
        // Unique schema id.
        private static readonly Guid _schemaId = new Guid("7dd4e1ec-25f5-43d6-868f-42a2d12abaa3");
        public static Guid Guid => _schemaId;

        /// <summary>
        /// Returns the registered schema, building it only when lookup yields null or a stale
        /// object, so every caller works against the same GUID.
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
            schemaBuilder.SetSchemaName("RailingTypeToProfileId");

            // The raw integer id only has meaning in the document where it was written.
            schemaBuilder.AddSimpleField("ProfileId", typeof(int));

            return schemaBuilder.Finish();
        }

        public static void Set(Element railingType, ElementId profileId)
        {
            var workEntity = new Entity(GetSchema());
            workEntity.Set("ProfileId", profileId.IntegerValue);

            // SetEntity replaces any earlier entity of this schema on the element, so a railing
            // type holds one profile id at most.
            railingType.SetEntity(workEntity);
        }

        public static ElementId Get(Element railingType)
        {
            Schema schema = GetSchema();
            Entity entity = railingType.GetEntity(schema);

            // Absence is reported as null, not as InvalidElementId, so callers must null-check.
            if (!entity.IsValid()) return null;

            int i = entity.Get<int>("ProfileId");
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

        public void CopyToNewStorage(Element element)
        {
            Schema schema = GetSchema();
            Entity entity = element.GetEntity(schema);
            
            // Elements without the old record are skipped, leaving any V2 data on them untouched.
            if (!IsValid(entity)) return;

            int id = entity.Get<int>("ProfileId");

            Element fromDoc = element.Document.GetElement(new ElementId(id));
            // Example: a stored id of 812 that no longer resolves gives a null element, so the V2
            // field is written as an empty string.
            string guid = fromDoc?.IsValidObject == true ? fromDoc.UniqueId : string.Empty;

            RailingTypeStorageV2.SetToElem(element, guid);
        }
        public void CleanStorage(Element element)
        {
            Schema schema = GetSchema();
            element.DeleteEntity(schema);
        }

        private bool IsValid(Entity entity)
        {
            return entity != null && entity.IsValid() && entity.IsValidObject;
        }
    }
}
