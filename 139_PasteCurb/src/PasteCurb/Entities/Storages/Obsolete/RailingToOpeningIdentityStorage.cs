/*
 * Reads and writes an older extensible storage schema that links a parent element to a list of
 * child elements by integer element id, and migrates that data to
 * RailingToOpeningIdentityStorageV2. Each member that touches entities first obtains the schema
 * through GetSchemaAndCreateIfNotExist, so the schema is registered on first use. CopyToNewStorage
 * turns the stored integers into UniqueId strings through the element's document. CleanStorage
 * then removes the old entity, and StorageSubstituteManager calls the two in that order.
 */
namespace PasteCurb.Entities.Storages.Obsolete
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.ExtensibleStorage;

    [Obsolete("Not used anymore. Was substituted by RailingToOpeningIdentityStorageV2", false)]
    public class RailingToOpeningIdentityStorage : IObsoleteStorage
    {
        private static readonly Guid _guid = new Guid("E4C6707E-853D-4157-AFCA-2D14E281E0DF");
        public static Guid Guid => _guid;

        private static Schema GetSchemaAndCreateIfNotExist()
        {
            // Lookup returns null when the schema is not yet registered in the session; it is then
            // built again with the same GUID.
            Schema schema = Schema.Lookup(_guid);
            if (schema is null || !schema.IsValidObject)
            {

                schema = CreateSchema();
            }
            return schema;
        }

        public static Schema CreateSchema()
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(_guid);
            // Allow anyone to read this information.
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);

            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);

            // Set name that will potentially be shown to user.
            schemaBuilder.SetSchemaName("RailingToOpeningIdentity");

            // This is a list of element ID integers, such as an IList<int>. Since element IDs are different in every model, this data is non-portable.
            schemaBuilder.AddArrayField("ElementsIds", typeof(int));
            // Finish registers the schema; the field name used here must match the strings passed
            // to Entity.Set and Entity.Get below.
            return schemaBuilder.Finish();
        }

        public static void LinkElements(Element parentElem, IList<Element> childElements)
        {
            Schema schema = GetSchemaAndCreateIfNotExist();
            Entity ent = new Entity(schema);
            // Only integer values are stored, so the link is tied to ids within this one document.
            IList<int> idsOfElements = childElements.Select(x => x.Id.IntegerValue).ToList();
            ent.Set("ElementsIds", idsOfElements);
            // SetEntity replaces any entity of this schema already on the parent, so the previous
            // child list is overwritten rather than merged.
            parentElem.SetEntity(ent);
        }

        public static IList<ElementId> GetLinkedElementsId(Element elem)
        {
            Schema schema = GetSchemaAndCreateIfNotExist();
            Entity ent = elem.GetEntity(schema);
            // An element without this entity yields an empty list.
            if (!ent.IsValid()) return new List<ElementId>();

            return ent.Get<IList<int>>("ElementsIds")
                      .Select(x => new ElementId(x)).ToList();
        }

        public static void Clear(Element elem)
        {
            Schema schema = GetSchemaAndCreateIfNotExist();
            // Null elements are skipped.
            elem?.DeleteEntity(schema);
        }

        public static void Clear(IEnumerable<Element> elems)
        {
            Schema schema = GetSchemaAndCreateIfNotExist();
            foreach (Element elem in elems)
            {
                elem?.DeleteEntity(schema);
            }
        }

        private bool IsValid(Entity entity) => entity is not null && entity.IsValid() && entity.IsValidObject;
        public Guid GetGuid() => _guid;

        public void CopyToNewStorage(Autodesk.Revit.DB.Element element)
        {
            Schema schema = GetSchemaAndCreateIfNotExist();
            Entity ent = element.GetEntity(schema);
            // Elements without a valid entity are left untouched, so nothing is written to the new
            // storage for them.
            if (!IsValid(ent))
                return;
            
            IList<int> ids = ent.Get<IList<int>>("ElementsIds");
            IList<string> uniqueIds = GetUniqueIdsByIds(element.Document, ids);
            RailingToOpeningIdentityStorageV2.SetToElem(element, uniqueIds);
        }

        private IList<string> GetUniqueIdsByIds(Document doc, IList<int> ids)
        {
            var result = new List<string>();
            foreach (int id in ids)
            {
                var elem = doc.GetElement(new ElementId(id));
                // Ids that no longer resolve to a valid element become empty strings, keeping the
                // list the same length and order as the stored ids. For example, ids [101, 202]
                // where 202 was deleted give [UniqueId of 101, ""].
                var uniqueId = elem?.IsValidObject==true?elem.UniqueId:string.Empty;
                result.Add(uniqueId);
            }

            return result;
        }

        public void CleanStorage(Element element)
        {
            Schema schema = GetSchemaAndCreateIfNotExist();
            element.DeleteEntity(schema);
        }
    }
}
