/*
 * Stores, on a topography element, the list of curve elements tied to it, using Revit extensible
 * storage. The curves are kept as UniqueId strings in the single CurveIds array field of a schema
 * keyed by Data.TopoStorageGuid. SetLines replaces the list, AddLines appends to it, and
 * DeleteLines removes entries and drops the entity once it is empty. GetLines resolves the ids
 * back to elements, and its overloads filter them by view or map them to their section views. The
 * schema is cached in the shared _schema field; most methods build it when it is missing, but
 * DeleteLines and DeleteEntity do nothing in that case. The write methods modify the element, so
 * they need an open transaction.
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
    public static class TopoStorage
    {
        static Schema _schema;
        public static Schema GetSchema()
        {
            // Refreshes the cached schema from Revit's registry on every call and builds it only
            // when no valid one is found.
            _schema = Schema.Lookup(new Guid(Data.TopoStorageGuid));
            if (null == _schema || !_schema.IsValidObject)
            {
                CreateSchema();
            }

            return _schema;
        }

        /// <summary>
        /// Defines the single field CurveIds, an array of strings, with public read access; Finish
        /// returns the schema, which is then cached.
        /// </summary>
        static void CreateSchema()
        {
            SchemaBuilder SchemaBuilder = new SchemaBuilder( new Guid(Data.TopoStorageGuid));
            SchemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            SchemaBuilder.SetSchemaName("TopographyStrage");
            SchemaBuilder.AddArrayField("CurveIds", typeof(string));
            _schema = SchemaBuilder.Finish();
        }

        public static void SetLines(TopographySurface topo, List<CurveElement> curveElements)
        {
            if (null == _schema || !_schema.IsValidObject)
            {
                CreateSchema();
            }

            //Create a data storage (entity) based on the schema
            Entity topoStrageEntity = new Entity(_schema);
            // UniqueId strings are stored, and GetLines turns them back into elements with
            // Document.GetElement.
            IList<string> curveElementIds = curveElements.Select(c => c.UniqueId).ToList();
            //Set the entity of the built-in storage based on the schema

            topoStrageEntity.Set("CurveIds", curveElementIds);
            // Setting the entity replaces any earlier entity of this schema, so previously stored
            // ids are discarded.
            topo.SetEntity(topoStrageEntity);
        }

        public static void AddLines(Element topo, List<CurveElement> curveElements)
        {
            if (null == _schema || !_schema.IsValidObject)
            {
                CreateSchema();
            }
            var entity = topo.GetEntity(_schema);
            // Starts from an empty list when there is no valid entity, otherwise from the stored
            // ids; duplicates are kept, so stored [a] plus added [a,b] gives [a,a,b].
            var curveElementIds = !(entity != null && entity.IsValidObject && entity.Schema != null) ? new List<string>() :
                                    entity.Get<IList<string>>("CurveIds").ToList();
            curveElementIds = curveElementIds.Concat(curveElements.Select(c => c.UniqueId)).ToList();  

            //Create a data storage (entity) based on the schema
            Entity topoStrageEntity = new Entity(_schema);
            topoStrageEntity.Set<IList<string>>("CurveIds", curveElementIds);

            topo.SetEntity(topoStrageEntity);
        }

        public static List<CurveElement> GetLines(Element topo)
        {
            if (null == _schema || !_schema.IsValidObject)
            {
                CreateSchema();
            }

            Entity entity = topo.GetEntity(_schema);

            List<string> curveElementIds =  (entity != null && entity.IsValidObject && entity.Schema != null) ? 
                entity.Get<IList<string>>("CurveIds").ToList() : new List<string>();

            // An element with no entity, or with an empty list, gives an empty result.
            if(!curveElementIds.Any())
            {
                return new List<CurveElement>();
            }

            var doc = topo.Document;

            // Ids of deleted elements resolve to null, and those nulls are dropped after the cast.
            return curveElementIds
                        .Select(doc.GetElement)
                        .Cast<CurveElement>()
                        .Where(c => c != null)
                        .ToList();
        }

        /// <summary>
        /// Keeps only the curves whose ids appear among the view's visible elements; a new
        /// collector is run for each curve.
        /// </summary>
        public static List<CurveElement> GetLines(Element topo,View view)
        {
            var doc = topo.Document;
            return GetLines(topo)
                        .Where(c => new FilteredElementCollector(doc, view.Id).ToElementIds().Contains(c.Id))
                        .ToList();
            
        }

        public static List<ViewSection> GetViews(Element topo)
        {
            var doc = topo.Document;

            // Maps each curve to the view that owns it, keeps only section views, and removes
            // repeated views using ElementIdComparer.
            return GetLines(topo)
                        .Select(c => doc.GetElement(c.OwnerViewId))
                        .Where(v => v is ViewSection)
                        .Distinct(new ElementIdComparer())
                        .Cast<ViewSection>()
                        .ToList();
        }

        public static void DeleteEntity(Element topo)
        {
            // Does nothing when the element is null or invalid, or when the schema has not been
            // loaded in this session.
            if (null != topo && topo.IsValidObject && null != _schema&&_schema.IsValidObject)
            {
                topo.DeleteEntity(_schema);//remove Extend Data which include schema, entries
            }
        }

        public static void DeleteLines(Element topo,List<CurveElement> curveList)
        {
            // Unlike the other methods, this one does not create the schema; without it there is
            // nothing stored to remove.
            if (null == _schema || !_schema.IsValidObject)
            {
                return;
            }
            var entity = topo.GetEntity(_schema);
            if(entity == null || !entity.IsValidObject || entity.Schema == null)
            {
                return ;
            }            

            IList<string> curveElementIds = entity.Get<IList<string>>("CurveIds").ToList();
            // Removes every occurrence of each given UniqueId, so stored [a,b,a] minus [a] leaves
            // [b].
            curveElementIds = curveElementIds.Where(c => !curveList.Select(l => l.UniqueId).Contains(c)).ToList();

            // A non-empty list is written back; an empty one deletes the whole entity, so stored
            // [a] minus [a] leaves no entity on the element.
            if (curveElementIds.Any())
            {
                entity.Set("CurveIds", curveElementIds);
                topo.SetEntity(entity);
            }
            else
            {
                DeleteEntity(topo);                
            }
        }
    }
}
