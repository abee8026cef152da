/*
 * Stores one ElementId on a Revit element and reads it back through an extensible-storage schema.
 * GetSchema finds that schema by the 2024 GUID or builds it on first use. Save and Get each look
 * the schema up again before they touch the entity.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;

namespace ColorAnalyseCommonSchemas.Entities.ExtensibleStorages
{
    public class ColorIdentityStorage
    {
        private Schema schema;

        //variables
        private static Guid guid_2024 = new Guid("cbcd1fda-79f3-46fa-93a7-4d8c69c6d20c");
        /// <summary>
        /// Not used for the schema here; it is exposed through Guid so it can be paired with
        /// Guid2024.
        /// </summary>
        private static Guid guid = new Guid("02bf934c-b714-4f1b-8b82-6764ab85410b");

        public static Guid Guid2024 => guid_2024;

        public static Guid Guid => guid;

        private Schema GetSchema()
        {
            schema = Schema.Lookup(guid_2024);
            if (schema == null || !schema.IsValidObject)
                CreateSchema();
            return schema;
        }

        private void CreateSchema()
        {
            SchemaBuilder sb = new SchemaBuilder(guid_2024);
            sb.SetReadAccessLevel(AccessLevel.Public);
            sb.SetWriteAccessLevel(AccessLevel.Public);
            sb.SetSchemaName("ColorTerrainForRevitAddin");
            sb.AddSimpleField("ColorIdentity", typeof(ElementId));
            schema = sb.Finish();
        }

        /// <summary>
        /// Replaces any entity of this schema already on elem. As a document change, it needs a
        /// transaction the caller has already opened.
        /// </summary>
        public void Save(Element elem, ElementId elemId)
        {
            GetSchema();
            Entity entity = new Entity(schema);
            entity.Set("ColorIdentity", elemId);
            elem.SetEntity(entity);
        }

        public ElementId Get(Element elem)
        {
            GetSchema();
            Entity entity = elem.GetEntity(schema);
            // An element with no valid entity of this schema yields InvalidElementId rather than
            // an exception.
            if (!IsValid(entity))
                return ElementId.InvalidElementId;
            return entity.Get<ElementId>("ColorIdentity");
        }

        private bool IsValid(Entity entity)
        {
            return entity != null && entity.IsValidObject && entity.IsValid() && entity.Schema != null;
        }
    }
}
