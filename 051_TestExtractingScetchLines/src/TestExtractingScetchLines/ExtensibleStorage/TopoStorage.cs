/*
 * Stores, on a terrain element, an extensible storage entity holding a string array of line
 * UniqueIds, which ties sketch lines to that element. The schema is found by a fixed GUID and
 * cached in a static field. The read and write methods refresh the cache when it is null or
 * invalid, while the delete methods do nothing without it. Lines are replaced (SetLines) or
 * appended (AddLines), read back as CurveElements (optionally filtered to one view), and removed
 * by id. The entity itself is deleted once its list becomes empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using TestExtractingScetchLines.Common;

namespace TestExtractingScetchLines.ExtensibleStorage
{
    public static class TopoStorage
    {
        /// <summary>
        /// Shared by every method; DeleteEntity and DeleteLines do nothing while it is null or
        /// invalid, so the schema must have been fetched first in this session.
        /// </summary>
        private static Schema schema;
        public static Schema GetSchema()
        {
            // Lookup runs on every call, even when a schema is cached, so it picks up a schema
            // already registered under this GUID.
            schema = Schema.Lookup(new Guid(Data.TopoStorageGuid));
            if (schema == null || !schema.IsValidObject)
            {
                BuildSchema();
            }

            return schema;
        }

        /// <summary>
        /// Defines a single public-read string array field named LineStorage. Finish registers the
        /// schema under the GUID, which is why every call goes through Lookup first.
        /// </summary>
        private static void BuildSchema()
        {
            SchemaBuilder builder = new SchemaBuilder(new Guid(Data.TopoStorageGuid));
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetSchemaName("IxtelorLineStorage");
            builder.AddArrayField("LineStorage", typeof(string));

            schema = builder.Finish();
        }

        /// <summary>
        /// 서피스에 라인 엘리멘트 연결
        /// </summary>
        public static void SetLines(TopographySurface topo, List<CurveElement> curveElements)
        {
            // Building the schema when not cached may run Finish for a GUID
            // that already exists; calling GetSchema first avoids that.
            if (schema == null || !schema.IsValidObject)
            {
                GetSchema();
            }

            // The new entity replaces any entity of this schema that the element held, so earlier
            // ids are dropped.
            Entity entity = new Entity(schema);
            IList<string> lines = curveElements.Select(x => x.UniqueId).ToList();
            entity.Set("LineStorage", lines);

            // Element에 Schema를 입력
            topo.SetEntity(entity);
        }

        /// <summary>
        /// 기존의 서피스 스토리지에 라인을 추가
        /// </summary>
        public static void AddLines(Element topo, List<CurveElement> curveElements)
        {
            if (schema == null || !schema.IsValidObject)
            {
                GetSchema();
            }

            // Keeps the existing ids and appends the new ones without removing duplicates, so
            // adding the same curve twice stores its id twice.
            Entity oldStorage = topo.GetEntity(schema);

            IList<string> lines = new List<string>();

            if (oldStorage != null && oldStorage.IsValidObject && oldStorage.Schema != null)
            {
                lines = oldStorage.Get<IList<string>>("LineStorage").ToList();
            }

            lines = lines.Concat(curveElements.Select(x => x.UniqueId)).ToList();

            Entity entity = new Entity(schema);
            entity.Set("LineStorage", lines);

            // Element에 Schema를 입력
            topo.SetEntity(entity);
        }

        public static List<CurveElement> GetLines(Element topo)
        {
            if (schema == null || !schema.IsValidObject)
            {
                GetSchema();
            }

            Entity entity = topo.GetEntity(schema);
            List<string> storages = new List<string>();

            if (entity != null && entity.IsValidObject && entity.Schema != null)
            {
                storages = entity.Get<IList<string>>("LineStorage").ToList();
            }

            if (storages.Any() == false)
            {
                return new List<CurveElement>();
            }

            var doc = topo.Document;

            // An id whose element no longer exists resolves to null and is dropped by the filter.
            return storages.Select(u => doc.GetElement(u))
                .Cast<CurveElement>().Where(x => x != null && x.IsValidObject).ToList();
        }

        public static List<CurveElement> GetLines(Element topo, View view)
        {
            // Keeps only lines owned by the given view and in the terrain element's document.
            return GetLines(topo).Where(x => x.Document.Equals(topo.Document) && x.OwnerViewId.Equals(
                view.Id)).ToList();
        }

        public static List<ViewSection> GetViews(Element topo)
        {
            Document doc = topo.Document;
            // Returns each owner view of the stored lines once, removing duplicates with
            // ElementEqualityComparer. Lines whose owner view is not a ViewSection are skipped.
            return GetLines(topo)
                .Select(x => doc.GetElement(x.OwnerViewId) as ViewSection)
                .Where(x => x != null)
                .Distinct(new ElementEqualityComparer())
                .Cast<ViewSection>()
                .ToList();
        }

        public static void DeleteEntity(Element topo)
        {
            if (topo != null && topo.IsValidObject && schema != null && schema.IsValidObject)
            {
                topo.DeleteEntity(schema);
            }
        }

        public static void DeleteLines(Element topo, List<CurveElement> curveList)
        {
            if (schema == null || !schema.IsValidObject)
            {
                return;
            }

            Entity entity = topo.GetEntity(schema);
            if (entity == null || !entity.IsValidObject || entity.Schema == null)
            {
                return;
            }

            IList<string> storages = entity.Get<IList<string>>("LineStorage").ToList();

            // Keeps each stored id that matches none of the given curves. For example, stored
            // [a,b,c] with curves {b} leaves [a,c], which is written back, while removing all
            // three deletes the entity.
            storages = storages.Where(st => curveList.Any(curve => curve.UniqueId.Equals(st)) == false).ToList();

            if (storages.Any())
            {
                entity.Set("LineStorage", storages);
                topo.SetEntity(entity);
            }
            else
            {
                DeleteEntity(topo);
            }
        }
    }
}
