/*
 * Keeps a list of element ids on a Revit element as a long array in extensible storage, and moves
 * that data to the newer storage. The schema is looked up by its fixed GUID, or built on demand,
 * before every read, write or delete. For migration, elements carrying this schema are collected,
 * their ids are read and turned into unique ids for RailingIdentityStorageV2.Add, and then the old
 * entities are deleted from all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ObsoleteStoragesManager.Model;


namespace PasteRailing.Storages.Obsolete
{
    [Obsolete("Not used anymore. Was substituted by RailingIdentityStorageV2", false)]
    public class RailingIdentityStorage : IObsoleteStorage
    {
        public static readonly string Guid = "4D818830-C05C-4B22-829C-A2ECCA92534F";

        private static System.Guid sGuid = new System.Guid(Guid);

        private static Schema GetOrCreateIdentitiesSchema()
        {
            var schema = Schema.Lookup(sGuid);
            // A missing or invalid schema is rebuilt with the same GUID, so callers never receive
            // null here.
            if (schema == null || !schema.IsValidObject)
            {
                schema = CreateIdentitiesSchema();
            }
            return schema;
        }

        private static Schema CreateIdentitiesSchema()
        {
            var schemaBuilder = new SchemaBuilder(sGuid);

            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetSchemaName("RailingIdentity");

            schemaBuilder.AddArrayField("Identities", typeof(long));

            var schema = schemaBuilder.Finish();
            return schema;
        }

        public static void Add(Element elem, IEnumerable<ElementId> ids)
        {
            var schema = GetOrCreateIdentitiesSchema();
            var entity = GetOrCreateIdentitiesEntity(elem, schema);

            // Ids are stored as long but rebuilt through an int cast, so only values that fit in
            // an int come back intact.
            var idsCollection = entity.Get<IList<long>>("Identities").Select(i => new ElementId((int)i)).ToList();
            // Stored ids keep their order and only new ones are appended; for example stored [5,7]
            // plus [7,9] gives [5,7,9].
            var newIdsArray = idsCollection.Concat(ids.Where(id => !idsCollection.Contains(id)));
            var newIdsLongArray = newIdsArray.Select(id => (long)id.IntegerValue).ToList();
            entity.Set("Identities", newIdsLongArray);

            // Nothing is saved until the entity is set on the element, so a newly made entity
            // stays detached until this call.
            elem.SetEntity(entity);
        }

        public static IList<ElementId> Get(Element elem)
        {
            var schema = GetOrCreateIdentitiesSchema();
            var entity = GetIdentitiesEntity(elem, schema);

            IList<ElementId> collection = new List<ElementId>();
            // An element with no valid entity yields an empty list rather than null.
            if (IsEntityValid(entity))
                collection = entity.Get<IList<long>>("Identities").Select(i => new ElementId((int)i)).ToList();

            return collection;
        }

        private static Entity GetOrCreateIdentitiesEntity(Element elem, Schema schema)
        {
            var entity = GetIdentitiesEntity(elem, schema);
            if (!IsEntityValid(entity))
            {
                // A fresh entity is returned without being attached; Add attaches it.
                return GetNewIdentitiesEntity(schema);
            }
            return entity;
        }

        private static Entity GetIdentitiesEntity(Element elem, Schema schema)
        {
            var entity = elem.GetEntity(schema);
            // Entities that fail the validity checks are reported as null, so callers only test
            // one condition.
            return IsEntityValid(entity) ? entity :  null;
        }

        public static void Remove(IList<Element> elems)
        {
            var extensibleStorageSchema = GetOrCreateIdentitiesSchema(); 
            // Only data under this schema is deleted; other schemas on the same elements are
            // untouched.
            elems.ToList().ForEach(e => e.DeleteEntity(extensibleStorageSchema));
        }

        public static bool IsRailingWallPluginElement(Element elem)
        {
            var ff = new ExtensibleStorageFilter(sGuid);
            return ff.PassesFilter(elem);
        }

        private static Entity GetNewIdentitiesEntity(Schema schema)
        {
            return new Entity(schema);
        }

        private static bool IsEntityValid(Entity entity)
        {
            return entity != null && entity.IsValidObject && entity.IsValid() && entity.Schema != null;
        }

        #region IObsoleteStorage implementation
        public bool IsSubstitutionNeeded(Document doc)
        {
            var ff = new ExtensibleStorageFilter(sGuid);
            // Any stops at the first match, so one tagged element is enough to require
            // substitution.
            var contains = new FilteredElementCollector(doc).WherePasses(ff).Any();
            return contains;
        }

        public void SubstituteStorage(Document doc)
        {
            // The collection is materialized into a list, so deleting entities later cannot
            // disturb the enumeration.
            var elems = GetRailingCollection(doc);
            foreach (var elem in elems)
            {
                var ids = Get(elem);
                var idsStr = GetStringIdCollection(doc, ids);

                RailingIdentityStorageV2.Add(elem, idsStr);
            }
            // Deletion waits until every element has been copied, since Get reads the same
            // entities.
            Remove(elems);
        }

        private IList<string> GetStringIdCollection(Document doc, IList<ElementId> ids)
        {
            // Element ids are converted to unique ids, which is the form the newer storage keeps;
            // ids of deleted elements are left out.
            var idsStr = ids.Select(doc.GetElement).Where(e => e != null).Select(e => e.UniqueId).ToList(); 
            return idsStr;
        }

        private IList<Element> GetRailingCollection(Document doc)
        {
            var ff = new ExtensibleStorageFilter(sGuid);
            // Only elements that carry an entity of this schema pass the filter.
            var elems = new FilteredElementCollector(doc).WherePasses(ff).ToList();
            return elems;
        }
        #endregion
    }
}
