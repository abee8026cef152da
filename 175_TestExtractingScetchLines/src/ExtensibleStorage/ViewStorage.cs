/*
 * Keeps a per-view list of element UniqueIds in an extensible-storage entity with one string-array
 * field, "Topographies". The schema is cached in a static field. SetTopographies, AddTopo and
 * GetTopo load it through GetSchema when the cache is empty or invalid. DeleteEntity and
 * DeleteTopo do nothing until one of those calls has filled the cache. Writes replace the view's
 * whole entity, so the stored list always holds whatever the last write produced.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using TestExtractingScetchLines.Common;

namespace TestExtractingScetchLines.ExtensibleStorage
{
    internal class ViewStorage
    {
        private static Schema _schema;
        public static Schema GetSchema()
        {
            // Looks the schema up again on every call and overwrites the cache. It is created only
            // when the document has no schema with this GUID.
            _schema = Schema.Lookup(new Guid(Common.Data.ViewStorageGuid));
            if (_schema == null || !_schema.IsValidObject)
            {
                CreateSchema();
            }
            return _schema;
        }
        private static void CreateSchema()
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(new Guid(Common.Data.ViewStorageGuid));

            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);

            schemaBuilder.SetSchemaName("ViewStorageBelvivik");

            // The field name must match the "Topographies" string used by every Get and Set below.
            schemaBuilder.AddArrayField("Topographies", typeof(string));

            // Finish registers the schema, so later Lookup calls with the same GUID return it.
            _schema = schemaBuilder.Finish();
        }

        public static void DeleteEntity(View view)
        {
            if (_schema != null && _schema.IsValidObject && view != null)
            {
                if (view.IsValidObject) 
                view.DeleteEntity(_schema);
            }
        }

        public static void DeleteTopo(View view, Element topo)
        {
            if (_schema == null || !_schema.IsValidObject)
            {
                return;
            }

            var entity = view.GetEntity(_schema);

            // Assumes the view already carries an entity of this schema.
            var previousTopographies = entity.Get<IList<string>>("Topographies");

            // Except also removes duplicates. For example, ["a","b","a","c"] minus "b" gives
            // ["a","c"].
            var updatedTopographies = previousTopographies.Except(new List<string> { topo.UniqueId }).ToList();

            // The IList<string> cast makes Set use the array-field overload that matches the
            // schema's field type.
            entity.Set("Topographies", (IList<string>)updatedTopographies);

            view.SetEntity(entity);
        }

        public static void SetTopographies(View view, List<TopographySurface> topographySurfaces)
        {
            if (_schema == null || !_schema.IsValidObject)
            {
                GetSchema();
            }

            // A fresh entity replaces any ids stored before, unlike AddTopo, which keeps them.
            var entity = new Entity(_schema);

            var topographyUniqueIds = topographySurfaces
                .Select(s => s.UniqueId)
                .ToList();

            entity.Set("Topographies", (IList<string>)topographyUniqueIds);
            view.SetEntity(entity);
        }

        public static void AddTopo(View view, List<Element> topographySurfaces)
        {
            if (_schema == null || !_schema.IsValidObject)
            {
                GetSchema();
            }

            var entity = view.GetEntity(_schema);

            // Получаем существующие данные или создаём новые
            var existingIds = new List<string>();
            // A view with no stored entity fails these checks, so it starts from an empty list.
            if (entity != null && entity.IsValidObject && entity.Schema != null)
            {
                existingIds = entity.Get<IList<string>>("Topographies").ToList();
            }

            // Объединяем старые и новые идентификаторы
            var updatedIds = existingIds
                .Concat(topographySurfaces.Select(s => s.UniqueId))
                .ToList();

            entity = new Entity(_schema);
            entity.Set("Topographies", (IList<string>)updatedIds);
            view.SetEntity(entity);
        }

        public static List<Element> GetTopo(View view)
        {
            if (_schema == null || !_schema.IsValidObject)
            {
                GetSchema();
            }

            var entity = view.GetEntity(_schema);
            if (entity == null || !entity.IsValidObject || entity.Schema == null)
                return new List<Element>();

            var doc = view.Document;
            // Each stored UniqueId is resolved in the view's document. Ids of deleted or missing
            // elements are dropped, so the result can be shorter than the stored list.
            return entity.Get<IList<string>>("Topographies")
                .Select(doc.GetElement)
                .Where(x => x != null && x.IsValidObject)
                .ToList();
        }
    }
}
