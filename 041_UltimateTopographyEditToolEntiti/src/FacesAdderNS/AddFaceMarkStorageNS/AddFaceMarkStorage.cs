/*
 * Tags elements with an extensible-storage entity and later recognises tagged elements by whether
 * they carry an entity of this schema. The schema is looked up by its GUID and only created on the
 * first Mark call, so IsMarked works before any schema exists. Mark writes to the element, so it
 * needs an open transaction like any other Revit model change.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceMarkStorageNS
{
    internal class AddFaceMarkStorage : IAddFaceMarkStorage
    {
        private enum Field
        {
            Id
        }

        private readonly ExtensibleStorageFilter _filter;
        /// <summary>
        /// Both the filter and the schema are built from this GUID, so changing it would stop
        /// elements marked under the old value from being recognised.
        /// </summary>
        private Guid _guid = new Guid("{1096C0F8-E968-4198-8A2E-4C105D99808D}");

        public AddFaceMarkStorage()
        {
            _filter = new ExtensibleStorageFilter(_guid);
        }

        public void Mark(Element element)
        {
            var entity = new Entity(GetOrCreateSchema());
            // The stored value is the element's own Id; IsMarked never reads it, because only the
            // entity's presence matters.
            entity.Set(Field.Id.ToString(), element.Id);
            element.SetEntity(entity);
        }

        public bool IsMarked(Element elem)
        {
            // An element passes when it has any entity of this schema, whatever value it holds.
            return _filter.PassesFilter(elem);
        }

        private Schema GetOrCreateSchema()
        {
            var schema = GetSchema();
            // Lookup returns null until the schema has been registered in the session, so the
            // first Mark builds it and later calls reuse it.
            return (schema is null) ? CreateSchema() : schema;
        }

        private Schema CreateSchema()
        {
            var builder = new SchemaBuilder(_guid);
            builder.SetReadAccessLevel(AccessLevel.Vendor);
            builder.SetWriteAccessLevel(AccessLevel.Vendor);
            builder.SetSchemaName("FaceMarkStorage");
            builder.SetVendorId("MELNETOR");
            builder.AddSimpleField(Field.Id.ToString(), typeof(ElementId));
            return builder.Finish();
        }

        private Schema GetSchema()
        {
            return Schema.Lookup(_guid);
        }
    }
}
