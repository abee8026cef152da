/*
 * Tags elements with an empty Extensible Storage entity under its own fixed schema GUID, kept
 * apart from the general marker. The schema is created lazily on each Set. The class has no query
 * method; callers can build a filter from the exposed Guid.
 */
#region Usings
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
#endregion

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.SurfaceFromEdgeMarkStorageNS
{
    internal class SurfaceFromEdgeMarkStorage : ISurfaceFromEdgeMarkStorage
    {
        /// <summary>
        /// Only the last segment differs from the general marker GUID, which keeps the two schemas
        /// distinct.
        /// </summary>
        private readonly Guid _guid = new Guid("3DD7F5F4-29F6-143A-E028-B1374B245E9C");
        public Guid Guid => _guid;

        private Schema GetOrCreateSchema()
        {
            Schema? schema = Schema.Lookup(_guid);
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
            schemaBuilder.SetSchemaName("EdgeTestMark");
            return schemaBuilder.Finish();
        }

        public void Set(Element elem)
        {
            // Setting the mark again replaces the existing entity; Set needs an open transaction.
            Entity entity = new(GetOrCreateSchema());

            elem.SetEntity(entity);
        }
    }
}
