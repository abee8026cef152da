/*
 * Links a railing type to a profile element by storing the profile's UniqueId in extensible
 * storage. Set resolves an ElementId in the railing type's document before writing, while
 * SetToElem writes a string as given, which is how the old integer storage hands over its data.
 * Get reads the string back, Clear removes the entity, and all of them share the schema that
 * GetSchema fetches or builds.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;

namespace PasteCurb.Entities.Storages
{
    public class RailingTypeStorageV2
    {
        // Unique schema id.
        private static readonly Guid _schemaId = new Guid("2d2ce7ce-47a4-45d4-87d9-eddaebcaeb2c");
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
            schemaBuilder.SetSchemaName("RailingTypeToProfileId_V2");

            schemaBuilder.AddSimpleField("ProfileGuid", typeof(string));

            return schemaBuilder.Finish();
        }

        public static void Set(Element railingType, ElementId profileId)
        {
            var workEntity = new Entity(GetSchema());
            // profileId must resolve in the railing type's document; otherwise GetElement gives
            // null and reading UniqueId throws.
            workEntity.Set("ProfileGuid", railingType.Document.GetElement(profileId).UniqueId);

            railingType.SetEntity(workEntity);
        }

        public static string Get(Element railingType)
        {
            Schema schema = GetSchema();
            Entity entity = railingType.GetEntity(schema);

            // A railing type without an entity gives null.
            if (!IsValid(entity)) return null;

            return entity.Get<string>("ProfileGuid");
        }

        public static void Clear(Element elem)
        {
            Schema schema = GetSchema();
            elem.DeleteEntity(schema);
        }

        /// <summary>
        /// Writes the string exactly as given, so an empty value from the migration is stored as
        /// empty.
        /// </summary>
        public static void SetToElem(Element element, string stringValue)
        {
            var workEntity = new Entity(GetSchema());
            workEntity.Set("ProfileGuid", stringValue);

            element.SetEntity(workEntity);
        }

        private static bool IsValid(Entity entity)
        {
            return entity != null && entity.IsValid() && entity.IsValidObject;
        }
    }
}
