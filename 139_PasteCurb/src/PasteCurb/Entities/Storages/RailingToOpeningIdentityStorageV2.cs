/*
 * Links a parent element to a list of other elements by storing their UniqueIds as a string array
 * on the parent. LinkElements builds that list from elements, SetToElem writes a list that has
 * already been built, and GetLinkedElementsId reads it back. The two Clear overloads remove the
 * entity from one element or from many. One schema, fetched or built on demand by GetSchema,
 * serves all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PasteCurb.Entities.Storages
{
    public class RailingToOpeningIdentityStorageV2
    {
        private static readonly Guid _schemaId = new Guid("a79dd0d3-fc69-429e-a64d-80546eafd591");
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
            schemaBuilder.SetSchemaName("LinkedRailingOpeningsIds");

            // An array field, so a single entity holds every linked id for one parent.
            schemaBuilder.AddArrayField("OpeningIds", typeof(string));

            return schemaBuilder.Finish();
        }

        public static void LinkElements(Element parentElem, IList<Element> childElements)
        {
            var workEntity = new Entity(GetSchema());
            // List order follows childElements; an empty list stores an empty array, and
            // duplicates are kept.
            IList<string> stringValues = childElements.Select(childElem => childElem.UniqueId).ToList();
            workEntity.Set("OpeningIds", stringValues);

            // Replaces any earlier list on the parent rather than adding to it.
            parentElem.SetEntity(workEntity);
        }

        public static IList<string> GetLinkedElementsId(Element elem)
        {
            Schema schema = GetSchema();
            Entity entity = elem.GetEntity(schema);
            
            // An unlinked element gives a new empty list, never null.
            if (!IsValid(entity)) return new List<string>();

            return entity.Get<IList<string>>("OpeningIds");
        }

        public static void Clear(Element elem)
        {
            Schema schema = GetSchema();
            elem?.DeleteEntity(schema);
        }

        public static void Clear(IEnumerable<Element> elems)
        {
            Schema schema = GetSchema();
            // Null entries are skipped, while a null sequence throws on enumeration.
            foreach (Element elem in elems) elem?.DeleteEntity(schema);
        }

        public static void SetToElem(Element element, IList<string> stringValues)
        {
            var workEntity = new Entity(GetSchema());
            workEntity.Set("OpeningIds", stringValues);

            element.SetEntity(workEntity);
        }

        private static bool IsValid(Entity entity)
        {
            return entity != null && entity.IsValid() && entity.IsValidObject;
        }
    }
}
