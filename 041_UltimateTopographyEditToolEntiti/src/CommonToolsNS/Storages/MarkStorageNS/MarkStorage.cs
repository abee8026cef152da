/*
 * Tags Revit elements by attaching an empty Extensible Storage entity whose schema has a fixed
 * GUID, and tests for that tag with an ExtensibleStorageFilter. The schema is looked up, or built
 * on first use, whenever a mark is set. Setting an entity changes the element, so Set needs an
 * open transaction.
 */
#region Usings
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
#endregion

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.MarkStorageNS
{
    public class MarkStorage : IMarkStorage
    {
        private readonly ExtensibleStorageFilter _filter;
        /// <summary>
        /// Marks are tied to this GUID; a different value would not find existing marks.
        /// </summary>
        private readonly Guid _guid = new Guid("3DD7F5F4-29F6-143A-E028-B1374B244E10");
        public Guid Guid => _guid;

        public MarkStorage()
        {
            _filter = new ExtensibleStorageFilter(Guid);
        }

        private Schema GetOrCreateSchema()
        {
            Schema? schema = Schema.Lookup(_guid);
            // The schema is rebuilt when it is absent or no longer valid in the session.
            if (schema == null || !schema.IsValidObject)
            {
                schema = CreateSchema();
            }

            return schema;
        }

        private Schema CreateSchema()
        {
            SchemaBuilder schemaBuilder = new(_guid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetSchemaName("Marker");
            // The schema defines no fields, so the mark carries meaning only by being present.
            return schemaBuilder.Finish();
        }

        public void Set(Element elem)
        {
            // An element holds one entity per schema, so setting the mark again replaces it.
            Entity entity = new(GetOrCreateSchema());

            elem.SetEntity(entity);
        }

        public bool IsMarked(Element elem)
        {
            return _filter.PassesFilter(elem);
        }
    }
}
