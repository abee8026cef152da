/*
 * Tags elements with an extensible-storage entity under one fixed schema and finds them again. The
 * schema is looked up by its GUID and built, with a single public string field, only when absent
 * or invalid; marking stores the element's own UniqueId in that field. Mark and DeleteMark act on
 * a toposolid and its sketch together, and the filter built from the same GUID passes any element
 * holding such an entity.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidMarkStorageNS
{
    internal class ToposolidMarkStorage : IToposolidMarkStorage
    {
        private readonly ExtensibleStorageFilter _filter;
        /// <summary>
        /// The same GUID names the schema and feeds the filter, so changing it leaves entities
        /// written under the old value unfound.
        /// </summary>
        private Guid _guid = new Guid("B418DA79-E829-452D-BED0-6E01D1B62AEB");

        public ToposolidMarkStorage()
        {
            _filter = new(_guid);
        }

        private Schema GetOrCreateSchema()
        {
            var schema = Schema.Lookup(_guid);

            if (schema == null || !schema.IsValidObject)
            {
                schema = CreateSchema();
            }

            return schema;
        }

        private Schema CreateSchema()
        {
            var b = new SchemaBuilder(_guid);

            b.SetReadAccessLevel(AccessLevel.Public);
            b.SetWriteAccessLevel(AccessLevel.Public);
            b.SetSchemaName("ToposolidWorkingStorage");
            b.AddSimpleField(Field.UniqueId.ToString(), typeof(string));

            return b.Finish();
        }

        /// <summary>
        /// Setting an entity modifies the element, so Revit requires an open transaction around
        /// this call and around the delete calls.
        /// </summary>
        public void MarkElem(Element elem)
        {
            var entity = new Entity(GetOrCreateSchema());
            entity.Set(Field.UniqueId.ToString(), elem.UniqueId);
            elem.SetEntity(entity);
        }

        public void Mark(Toposolid toposolid)
        {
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
            Schema schema = GetOrCreateSchema();

            elem.DeleteEntity(schema);
        }

        public ElementFilter GetFilter() => _filter;


        /// <summary>
        /// Returns null when the element carries no valid entity of this schema, for example when
        /// it was never marked.
        /// </summary>
        public string? GetUniqueId(Element elem)
        {
            Schema schema = GetOrCreateSchema();
            Entity entity = elem.GetEntity(schema);
            if (!IsValid(entity))
            {
                return null;
            }

            return entity.Get<string>(Field.UniqueId.ToString());
        }

        private bool IsValid(Entity? entity)
        {
            if (entity != null)
            {
                if (entity.IsValid())
                {
                    return entity.IsValidObject;
                }
            }

            return false;
        }

        private enum Field
        {
            UniqueId
        }
    }
}
