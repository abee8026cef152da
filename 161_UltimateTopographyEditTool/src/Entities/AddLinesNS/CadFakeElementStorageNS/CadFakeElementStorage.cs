/*
 * Tags Revit elements with a field-less extensible-storage entity under one fixed schema GUID so
 * they can be recognised later. Mark builds the entity from a schema that is looked up or created
 * on demand, while IsMarked and GetFilter share one ExtensibleStorageFilter built for the same
 * GUID.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;


namespace UltimateTopographyEditTool.Entities.AddLinesNS.CadFakeElementStorageNS
{
    internal class CadFakeElementStorage : ICadFakeElementStorage
    {
        private readonly ExtensibleStorageFilter _filter;
        private Guid _guid = new ("cabac699-2ba4-4ed5-9ce7-2d91b0933455");

        public CadFakeElementStorage()
        {
            _filter = new ExtensibleStorageFilter(_guid);
        }

        public void Mark(Element element)
        {
            // The entity carries no fields, so its presence alone is the mark; SetEntity changes
            // the document and needs an open transaction.
            Entity fakeElementEntity = new(GetOrCreateSchema());
            element.SetEntity(fakeElementEntity);
        }

        private Schema GetOrCreateSchema()
        {
            Schema schema = Schema.Lookup(_guid);
            // A schema that exists but is no longer a valid object is rebuilt rather than reused.
            if (schema is null || !schema.IsValidObject)
                schema = CreateSchema();
            return schema;
        }

        private Schema CreateSchema()
        {
            SchemaBuilder builder = new(_guid);
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.SetSchemaName("Cad fake element schema");
            return builder.Finish();
        }

        public bool IsMarked(Element element)
            => _filter.PassesFilter(element);
        public ElementFilter GetFilter()
            => _filter;
    }
}
