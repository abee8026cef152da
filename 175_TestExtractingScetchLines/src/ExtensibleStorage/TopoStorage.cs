/*
 * Keeps a list of curve element UniqueIds in an extensible-storage entity on a Revit element, and
 * turns the list back into curve elements. The schema is cached in a static field. Most methods
 * load it through GetSchema, which looks it up by the GUID in Data or builds it. DeleteEntity and
 * DeleteLines act only if the schema is already cached. SetLines replaces the list, AddLines
 * appends to it, and DeleteLines removes ids from it. The read methods resolve the ids in the
 * element's own document and can filter the curves, or collect their section views.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using TestExtractingScetchLines.Common;

namespace TestExtractingScetchLines.ExtensibleStorage
{
    public static class TopoStorage
    {

        /// <summary>
        /// The cached schema can go invalid (IsValidObject false), so callers check it before each
        /// use.
        /// </summary>
        static Schema _schema;

        public static Schema GetSchema()
        {
            // Lookup returns null when the schema is not yet registered, and then the schema is
            // built.
            _schema = Schema.Lookup(new Guid(Data.TopoStorageGuid));

            if (_schema == null || _schema.IsValidObject == false)
            {
                CreateSchema();
            }
            return _schema;
        }

        private static void CreateSchema()
        {
            SchemaBuilder sb = new SchemaBuilder(new Guid(Data.TopoStorageGuid));
            sb.SetReadAccessLevel(AccessLevel.Public);
            sb.SetSchemaName("TopoLines");

            // Stored and read back as IList<string>, and always under this field name.
            sb.AddArrayField("LinesId", typeof(String));
            _schema = sb.Finish();
        }

        public static void SetLines(TopographySurface topo,List<CurveElement> curveElements)
        {
            if (_schema == null || _schema.IsValidObject == false)
            {
                GetSchema();
            }



            // A fresh entity overwrites any entity of this schema that is already on topo, so ids
            // stored earlier are discarded.
            Entity ent = new Entity(_schema);

            var idList = curveElements.Select(s => s.UniqueId).ToList();
            ent.Set<IList<string>>("LinesId", idList);
            topo.SetEntity(ent);

        }

        public static void AddLines(Element topo, List<CurveElement> curveElements)
        {
            Entity ent;
            if (_schema == null || _schema.IsValidObject == false)
            {
                GetSchema();
            }

            // An element with no stored entity gives one whose Schema is null, so the check below
            // leaves oldIds empty.
            var entity = topo.GetEntity(_schema);
            List<string> oldIds=new List<string>();
            if (entity != null && entity.IsValidObject && entity.Schema!=null)
            {
                oldIds=entity.Get<IList<string>>("LinesId").ToList();
            }

            // Ids are not de-duplicated: adding a curve that is already stored keeps its id twice.
            var idList = oldIds.Concat(curveElements.Select(s => s.UniqueId)).ToList();
            ent = new Entity(_schema);
            ent.Set<IList<string>>("LinesId", idList);
            topo.SetEntity(ent);
        }

        public static List<CurveElement> GetLines(Element topo)
        {
            
            if (_schema == null || _schema.IsValidObject == false)
            {
                GetSchema();
            }

            var ent = topo.GetEntity(_schema);
            List<string> idList = new List<string>();
            if (ent != null && ent.IsValidObject && ent.Schema != null)
            {
                 idList = ent.Get<IList<string>>("LinesId").ToList();
            }

            var list = idList;
            // Returns early when nothing is stored or the entity is missing.
            if (!list.Any())
            {
                return new List<CurveElement>();
            }

            var doc = topo.Document;
            // GetElement gives null for ids whose element is gone, and these nulls pass Cast and
            // are then filtered out.
            return list.Select(doc.GetElement).Cast<CurveElement>().Where(x => x != null && x.IsValidObject).ToList();
        }

        public static List<CurveElement> GetLines(Element topo,View view)
        {
            var doc = topo.Document;
            return GetLines(topo)
                .Where(x =>
                {
                    // Keeps a curve only when its sketch plane's owner view is a ViewSection with
                    // the same Id as view.
                    var viewSection = doc.GetElement(x.SketchPlane.OwnerViewId) as ViewSection;
                    if (viewSection == null || viewSection.IsValidObject==false) return false;
                    return viewSection.Id.Equals(view.Id);
                }).ToList();
        }

        public static List<ViewSection> GetViews(Element topo)
        {
            var doc = topo.Document;
            var sec = GetLines(topo)
                .Select(s =>
                {
                    // Curves whose owner view is not a valid ViewSection map to null and are
                    // dropped.
                    var viewSection = doc.GetElement(s.SketchPlane.OwnerViewId) as ViewSection;
                    if (viewSection == null || viewSection.IsValidObject == false) return null;
                    return viewSection;
                })
                .Where(x=>x!=null)
                .Distinct(new Common.ElementComparer())
                .Cast<ViewSection>()
                .ToList();

            return sec;
        }


        public static void DeleteEntity(Element topo)
        {
            // If the schema has not been cached in this session, nothing is deleted.
            if (topo != null && topo.IsValidObject && _schema != null && _schema.IsValidObject)
            {
                topo.DeleteEntity(_schema);

            }
        }

        public static void DeleteLines(Element topo, List<CurveElement> curveList)
        {
            if (_schema == null || _schema.IsValidObject == false) return;
            var ent = topo.GetEntity(_schema);
            if (ent == null || ent.IsValidObject == false || ent.Schema == null) return;
            var idList = ent.Get<IList<string>>("LinesId").ToList();

            // Example: stored [a, b, c] with curveList holding b leaves [a, c].
            idList = idList.Where(x => curveList.Select(s => s.UniqueId).Contains(x) == false).ToList();
            // When every id is removed, the whole entity is deleted instead of storing an empty
            // list.
            if (idList.Any())
            {
                ent.Set<IList<string>>("LinesId", idList);
                topo.SetEntity(ent);
            }
            else
            {
                DeleteEntity(topo);
            }
        }
    }
}
