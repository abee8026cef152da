/*
 * Stores a toposolid's sketch coordinate system as Revit extensible-storage entities on the
 * sketch's curve elements, and rebuilds the system from them. Saving groups the system's points by
 * curve element and writes one entity per element. Each entity holds two parallel arrays: point
 * parameters and point types. Reading keeps only the sketch curves that carry this schema, expands
 * each entity back into points at the toposolid's elevation, and builds the system from the first
 * start, X and Y points found. The schema is found by a fixed GUID and is created on first use by
 * save, read or delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS
{
    internal class ToposolidCoordinateSystemStorage : IToposolidCoordinateSystemStorage
    {
        /// <summary>
        /// The member names become the schema's array field names. Entities stored under an old
        /// name would not be found after a rename.
        /// </summary>
        private enum Field
        {
            Param,
            Type
        }
        /// <summary>
        /// Built from the same GUID as the schema. Get uses it to keep only the curve elements that
        /// carry an entity of this schema.
        /// </summary>
        private readonly ExtensibleStorageFilter _filter;
        private Guid _guid = new Guid("7ddc7dc5-b8c9-4d45-9ba8-b250d3acfbbd");
        public ToposolidCoordinateSystemStorage()
        {
            _filter = new ExtensibleStorageFilter(_guid);
        }
        
        /// <summary>
        /// Each curve element receives only its own group of points. SetEntity replaces any entity
        /// of this schema already on the element, and Revit requires an open transaction for it.
        /// </summary>
        public void SaveToElements(Document doc, SketchCoordinationSystem sketchCoordinationSystem)
        {
            var sketchCoordinationPoints = sketchCoordinationSystem.GetPoints();
            foreach (var sketchCoordinationPointsGroup in sketchCoordinationPoints.GroupBy(x=>x.CurveElementId).ToList())
            {
                SaveToElement(doc.GetElement(sketchCoordinationPointsGroup.Key), sketchCoordinationPointsGroup.ToList());
            }
        }

        private Schema GetOrCreateSchema()
        {
            var schema = GetSchema();
            if (schema is null)
            {
                schema = CreateSchema();
            }
            return schema;
        }
        private Schema CreateSchema()
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(_guid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetSchemaName("ToposolidCoordinateSystem");
            // Param is declared with SpecTypeId.Number, which is why the reads and writes pass
            // UnitTypeId.General.
            schemaBuilder.AddArrayField(Field.Param.ToString(), typeof(double)).SetSpec(SpecTypeId.Number);
            schemaBuilder.AddArrayField(Field.Type.ToString(), typeof(int));
            
            return schemaBuilder.Finish();
        }
        private Schema GetSchema()
        {
            return Schema.Lookup(_guid);
        }
        /// <summary>
        /// Entries at the same index in both arrays describe one point, so three points give a
        /// three-element Param array and a three-element Type array in matching order.
        /// </summary>
        private void SaveToElement(Element element, List<SketchCoordinationPoint> points)
        {
            Entity dataStorage = new Entity(GetOrCreateSchema());
            dataStorage.Set(Field.Param.ToString(), points.Select(s=>s.Param).ToList(), UnitTypeId.General);
            dataStorage.Set(Field.Type.ToString(),points.Select(s=>(int)s.PointType).ToList());
            element.SetEntity(dataStorage);
        }
        /// <summary>
        /// Returns null when the start, X or Y point is missing. The vertical sign is optional, and
        /// when present its Param holds the VerticalDirection value rather than a curve parameter.
        /// </summary>
        public SketchCoordinationSystem Get(Toposolid toposolid)
        {
            var doc = toposolid.Document;
            var sketchId = toposolid.SketchId;
            var curveElements = GeomUtils.GetSketchCurveElements(doc.GetElement(sketchId) as Sketch)
                .Where(_filter.PassesFilter)
                .ToList();
            var elevation = GetElevation(toposolid);
            var points = curveElements.SelectMany(s=>GetSketchPointsFromCurveElement(s, elevation)).ToList();
            var entryPoint = points.FirstOrDefault(x=>x.PointType.Equals(SketchPointType.StartVertice));
            if(entryPoint is null) return null;
            var xDirectionPoint = points.FirstOrDefault(x=>x.PointType.Equals(SketchPointType.XDirection));
            if(xDirectionPoint is null) return null;
            var yDirectionPoint = points.FirstOrDefault(x=>x.PointType.Equals(SketchPointType.YDirection));

            if(yDirectionPoint is null) return null;
            SketchCoordinationSystem sketchCoordinationSystem = new SketchCoordinationSystem(toposolid.Document, entryPoint, xDirectionPoint, yDirectionPoint);
            var verticalDirectionPoint = points.FirstOrDefault(x=>x.PointType.Equals(SketchPointType.VerticalSign));
            if(verticalDirectionPoint is null) return sketchCoordinationSystem;
            // Convert.ToInt32 rounds to the nearest integer, so a stored 1.0 becomes direction
            // value 1.
            VerticalDirection verticalDirection = (VerticalDirection)Convert.ToInt32(verticalDirectionPoint.Param);
            sketchCoordinationSystem.SetVerticalDirection(verticalDirection);
            return sketchCoordinationSystem;
        }

        

        /// <summary>
        /// Adds the level's project elevation to the toposolid's SOLID_FILL_OFFSET, and a missing
        /// level or parameter counts as 0. For example, a level at 10 with an offset of 2 gives 12.
        /// </summary>
        private double GetElevation(Toposolid toposolid)
        {
            var level = toposolid.Document.GetElement(toposolid.LevelId) as Level;
            var levelElevation = level is null? 0d : level.ProjectElevation;
            var offetelevation = toposolid.get_Parameter(BuiltInParameter.SOLID_FILL_OFFSET)?.AsDouble() ?? 0;
            return offetelevation+levelElevation;
        }

        public void Delete(IList<Element> elements)
        {
            // The schema is created if absent so that DeleteEntity always receives a schema
            // object.
            var schema = GetOrCreateSchema();
            foreach (var element in elements)
            {
                element.DeleteEntity(schema);
            }
        }
        public Guid Guid => _guid;
        /// <summary>
        /// Each stored parameter becomes a point on this curve at the given elevation. Its type
        /// comes from the same index of the Type array.
        /// </summary>
        private IEnumerable<SketchCoordinationPoint> GetSketchPointsFromCurveElement(CurveElement curveElem, double elevation)
        {
            var schema = GetOrCreateSchema();
            Entity entityData = curveElem.GetEntity(schema);
            if (!IsValid(entityData))
            {
                return new List<SketchCoordinationPoint>();
            }
            IList<double> param = entityData.Get<IList<double>>(Field.Param.ToString(), UnitTypeId.General);
            var types = entityData.Get<IList<int>>(Field.Type.ToString()).Select(s=>(SketchPointType)s).ToList();
            return param.Select((s,index) => new SketchCoordinationPoint(curveElem,s,elevation)
            {
                PointType = types[index]
            });
        }
        /// <summary>
        /// A null or invalid entity yields false, so curves without data contribute no points.
        /// </summary>
        private bool IsValid(Entity entity)
        {
            if (entity != null)
            {
                if (entity.IsValid()) return entity.IsValidObject;
            }
            return false;
        }
    }
}
