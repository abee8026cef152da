/*
 * Tags Revit elements with an extensible-storage entity and tests for that tag. Mark looks up or
 * builds the schema keyed by the fixed GUID, writes the element's own id into its single field and
 * attaches it. IsMarked only asks whether an entity of that schema is present, using a filter
 * built once from the same GUID.
 */
using System;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceMarkStorageNS
{
    internal class AddFaceMarkStorage : IAddFaceMarkStorage
    {
        /// <summary>
        /// This GUID links the schema and the filter, so changing it makes existing marks invisible
        /// to IsMarked.
        /// </summary>
        private Guid _guid = new Guid("437DFC0A-6816-4D02-B039-BC5AA7E3ABC7");
        private readonly ExtensibleStorageFilter _filter;

        private enum Field
        {
            Id
        }

        public AddFaceMarkStorage()
        {
            _filter = new ExtensibleStorageFilter(_guid);
        }

        /// <summary>
        /// SetEntity changes the document, so Revit needs an open transaction; marking twice
        /// replaces the earlier entity of this schema.
        /// </summary>
        public void Mark(Element element)
        {
            var entity = new Entity(GetOrCreateSchema());
            entity.Set(Field.Id.ToString(), element.Id);
            element.SetEntity(entity);
        }

        public bool IsMarked(Element elem)
        {
            return _filter.PassesFilter(elem);
        }

        private Schema GetOrCreateSchema()
        {
            var schema = GetSchema();

            if (schema is null)
            {
                schema = CreateSchema();
            }

            return schema;
        }

        private Schema CreateSchema()
        {
            var schemaBuilder = new SchemaBuilder(_guid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Application);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Application);

            schemaBuilder.SetSchemaName("GetAddFaceAnnotation");
            schemaBuilder.SetVendorId("EXAMPLE_VENDOR");
            
            // The field name comes from the enum, which keeps it identical to the name used by Set
            // in Mark.
            schemaBuilder.AddSimpleField(Field.Id.ToString(), typeof(ElementId));

            return schemaBuilder.Finish();
        }

        private Schema GetSchema()
        {
            return Schema.Lookup(_guid);
        }
    }
}
