/*
 * Tags Revit elements with an empty extensible-storage entity under a fixed schema GUID and tests
 * for that tag.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.ExpandedWorkPlaneMarkStorageNS
{
    internal class ExpandedWorkPlaneMarkStorage : IExpandedWorkPlaneMarkStorage
    {
        private readonly Guid _guid = new Guid("6B3E3E3A-7F5C-4013-A64D-BEA2DBBF394C");	

        private readonly ExtensibleStorageFilter _filter;

        public Guid Guid => _guid;

        public ExpandedWorkPlaneMarkStorage()
        {
            _filter = new ExtensibleStorageFilter(Guid);
        }

        private Schema GetOrCreateSchema()
        {
            // Reuses the registered schema; a missing or invalid one is rebuilt with the same
            // GUID.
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
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.SetSchemaName("ExpandedSketchPlaneMark");
            // The schema defines no fields, so the entity's mere presence is the mark.
            return builder.Finish();
        }

        public void Mark(Element elem)
        {
            // Marking an already marked element replaces its entity with an identical empty one.
            Entity entity = new Entity(GetOrCreateSchema());
            elem.SetEntity(entity);
        }

        public bool IsMarked(Element elem)
        {
            // The filter, built once with the same GUID, passes elements that carry an entity of
            // this schema.
            return _filter.PassesFilter(elem);
        }
    }
}
