/*
 * Reads, writes and migrates an obsolete extensible-storage entity that keeps a list of linked
 * element ids on a parent element as 32-bit integers. Every access goes through GetSchema, which
 * reuses the registered schema or creates it. The static members link, read and clear the ids
 * directly. The instance members serve the migration: CopyToNewStorage converts the stored ids to
 * UniqueIds and writes them through RailingToOpeningIdentityStorageV2, and CleanStorage deletes
 * the old entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PasteCurb.Entities.Storages.Obsolete
{
    [Obsolete("Not used anymore. Was substituted by RailingToOpeningIdentityStorageV2", false)]
    public class RailingToOpeningIdentityStorage : IObsoleteStorage
    {
        private static readonly Guid _guid = new Guid("743560F3-C5F1-4DA0-AC24-83139BF4955A");

        public static Guid Guid
        {
            get
            {
                return _guid;
            }
        }

        /// <summary>
        /// Creates the schema when lookup returns null or an invalid object, so callers get a
        /// usable schema even before it has been registered.
        /// </summary>
        private static Schema GetSchema()
        {
            var schema = Schema.Lookup(_guid);
            if (schema == null || !schema.IsValidObject)
            {
                schema = CreateSchema();
            }

            return schema;
        }

        public static Schema CreateSchema()
        {
            var builder = new SchemaBuilder(_guid);

            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.SetSchemaName("RailingBindingElementHolder");
            builder.AddArrayField("ElementIds", typeof(int));
            return builder.Finish();

        }

        /// <summary>
        /// Overwrites any existing entity of this schema on the parent; each child id is narrowed
        /// to int to fit the field.
        /// </summary>
        public static void LinkElements(Element parentElem, IList<Element> childElements)
        {
            var entity = new Entity(GetSchema());
            IList<int> ids = childElements.Select(f => (int)f.Id.Value).ToList();
            entity.Set("ElementIds", ids);
            parentElem.SetEntity(entity);
        }

        /// <summary>
        /// An element without this entity yields an empty list rather than null.
        /// </summary>
        public static IList<ElementId> GetLinkedElementsId(Element elem)
        {
            var schema = GetSchema();
            var entity = elem.GetEntity(schema);
            if (!entity.IsValid())
            {
                return new List<ElementId>();
            }

            return entity.Get<IList<int>>("ElementIds").Select(f => new ElementId((long)f)).ToList();
        }

        public static void Clear(Element elem)
        {
            var schema = GetSchema();
            elem?.DeleteEntity(schema);
        }

        public static void Clear(IEnumerable<Element> elems)
        {
            var schema = GetSchema();
            foreach (var el in elems)
            {
                el?.DeleteEntity(schema);
            }
        }
        private bool CorrectEntity(Entity e)
        {
            return e != null && e.IsValid() && e.IsValidObject;
        }

        public Guid GetGuid()
        {
            return _guid;
        }

        public void CopyToNewStorage(Element element)
        {
            var schema = GetSchema();
            var entity = element.GetEntity(schema);
            // Elements without a valid entity are skipped, leaving nothing to copy.
            if (!CorrectEntity(entity))
            {
                return;
            }

            var ids = entity.Get<IList<int>>("ElementIds");
            var uniquesIds = GetUniquesIds(element.Document, ids);
            RailingToOpeningIdentityStorageV2.SetToElem(element, uniquesIds);
        }

        /// <summary>
        /// Keeps one entry per stored id, in order, and an id whose element is missing or invalid
        /// becomes an empty string. For example, ids [101, 205] with 205 deleted give [UniqueId of
        /// 101, ""].
        /// </summary>
        private IList<string> GetUniquesIds(Document document, IList<int> ids)
        {
            var uniqueIds = new List<string>();
            foreach (var id in ids)
            {
                var elementId = document.GetElement(new ElementId((long)id));
                var uniqueId = elementId?.IsValidObject == true
                    ? elementId.UniqueId
                    : string.Empty;
                uniqueIds.Add(uniqueId);
            }

            return uniqueIds;
        }

        public void CleanStorage(Element element)
        {
            var schema = GetSchema();
            element.DeleteEntity(schema);
        }
    }
}
