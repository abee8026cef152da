/*
 * Tags Revit elements with an extensible-storage entity that records the element's own UniqueId,
 * so tagged elements can be found again and their stored id read back. The schema is identified by
 * a fixed GUID; it is looked up on each use and built only when the lookup finds nothing valid.
 * Marking or unmarking a toposolid always covers its sketch element too. The filter is built once
 * from the same GUID, so it matches any element carrying an entity of this schema.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidMarkStorageNS
{
    internal class ToposolidMarkStorage : IToposolidMarkStorage
    {
        private readonly ExtensibleStorageFilter _filter;
        private Guid _guid = new Guid("DA0C1C1E-00C3-403F-9A18-9A57A1042761");

        public ToposolidMarkStorage()
        {
            // Built from the GUID alone, so it needs no schema to exist yet.
            _filter = new ExtensibleStorageFilter(_guid);
        }

        private Schema GetOrCreateSchema()
        {
            var schema = Schema.Lookup(_guid);
            // Lookup returns null until the schema has been built in the current session.
            if (schema == null || !schema.IsValidObject)
            {
                schema = CreateSchema();
            }
            
            return schema;
        }

        private Schema CreateSchema()
        {
            var builder = new SchemaBuilder(_guid);
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.SetSchemaName("UltimateTopographyEditToolStorage");
            // The field name comes from the enum member's name, so renaming that member changes
            // the stored field name.
            builder.AddSimpleField(Field.UniqueId.ToString(), typeof(string));
            return builder.Finish();
        }

        public void MarkElem(Element elem)
        {
            var entity = new Entity(GetOrCreateSchema());
            // Stores the UniqueId the element has at marking time; SetEntity replaces any entity
            // of this schema already on the element.
            entity.Set(Field.UniqueId.ToString(), elem.UniqueId);
            elem.SetEntity(entity);
        }

        public void Mark(Toposolid toposolid)
        {
            // The sketch is resolved through SketchId so that it is marked alongside the
            // toposolid.
            var sketch = toposolid.Document.GetElement(toposolid.SketchId);
            
            MarkElem(sketch);
            MarkElem(toposolid);
        }

        public bool IsMarked(Element elem)
        {
            return _filter.PassesFilter(elem);
        }

        public void DeleteMark(Toposolid toposolid)
        {
            var sketch = toposolid.Document.GetElement(toposolid.SketchId);
            
            DeleteMarkFromElem(toposolid);
            DeleteMarkFromElem(sketch);
        }

        public void DeleteMarkFromElem(Element elem)
        {
            var schema = GetOrCreateSchema();
            // The schema is created here if missing, so unmarking works even before anything has
            // been marked.
            elem.DeleteEntity(schema);
        }

        public ElementFilter GetFilter()
        {
            return _filter;
        }

        public string GetUniqueId(Element elem)
        {
            var schema = GetOrCreateSchema();
            var entity = elem.GetEntity(schema);

            // GetEntity yields an invalid entity when none is stored, so this path returns null
            // for unmarked elements.
            if (!IsValid(entity))
            {
                return null;
            }

            return entity.Get<string>(Field.UniqueId.ToString());
        }

        private bool IsValid(Entity entity)
        {
            if (entity != null && entity.IsValid())
            {
                return entity.IsValidObject;
            }

            return false;
        }

        private enum Field
        {
            UniqueId
        }
    }
}
