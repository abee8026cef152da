/*
 * Marks elements with an empty extensible-storage entity of a fixed schema and tests for that
 * mark. On each Set, the schema is looked up by its GUID and built again when it is missing or no
 * longer valid. The schema has no fields, so the entity's presence alone is the mark. IsMarked
 * uses a filter built once for the same GUID, so it passes any element that carries an entity of
 * this schema.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.GlobalNS;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS
    .Storages.MarkStorageNS
{
    public class MarkStorage : IMarkable
    {
        private readonly ElementFilter _filter;
        private readonly Guid _guid = new Guid(Strings.MarkStorageGuid);


        public MarkStorage()
        {
            _filter = new ExtensibleStorageFilter(Guid);
        }


        public Guid Guid => _guid;


        private Schema GetSchema()
        {
            Schema schema = Schema.Lookup(_guid);
            if (schema == null || !schema.IsValidObject)
            {
                schema = CreateSchema();
            }

            return schema;
        }


        private Schema CreateSchema()
        {
            SchemaBuilder builder = new SchemaBuilder(_guid);
            // Public read and write access lets any add-in see or change the mark.
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.SetSchemaName(Strings.MarkStorageName);
            return builder.Finish();
        }


        public void Set(Element elem)
        {
            Entity entity = new Entity(GetSchema());
            elem.SetEntity(entity);
        }


        public bool IsMarked(Element elem)
        {
            return _filter.PassesFilter(elem);
        }
    }
}
