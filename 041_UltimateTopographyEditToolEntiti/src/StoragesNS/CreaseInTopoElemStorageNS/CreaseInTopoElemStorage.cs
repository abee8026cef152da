/*
 * Persists crease lines on a Revit element through extensible storage under a fixed schema id.
 * Save flattens each line into its two endpoints and writes them as one array. GetSavedCreases
 * reads the array back and rebuilds lines from consecutive pairs. IsMarked checks whether an
 * element carries this schema's entity.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using Entity = Autodesk.Revit.DB.ExtensibleStorage.Entity;

namespace UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS
{
    internal class CreaseInTopoElemStorage : ICreaseInTopoElemStorage
    {
        private readonly IRTreeXYZComparer _rTreeXyzComparer;
        
        private readonly ExtensibleStorageFilter _filter;

        private System.Guid _guid => new System.Guid("9ef92b4f-102e-4d26-b2ff-6a3de4dd253a");
        

        public CreaseInTopoElemStorage(IRTreeXYZComparer rTreeXyzComparer)
        {
            _rTreeXyzComparer = rTreeXyzComparer;
            _filter = new ExtensibleStorageFilter(_guid);
        }

        public void Save(Element element, IList<Line> lines)
        {
            var entity = new Entity(GetOrCreateSchema());
            var points = GetPointsFromLines(lines);
            // Feet are Revit's internal length unit, so coordinates are stored without conversion.
            // SetEntity replaces any earlier entity of this schema on the element.
            entity.Set(Field.Points.ToString(), points, UnitTypeId.Feet);
            element.SetEntity(entity);
        }
        
        /// <summary>
        /// Emits the start and then the end of each line, so lines a and b give [a0, a1, b0, b1].
        /// The reader relies on this pairing.
        /// </summary>
        private IList<XYZ> GetPointsFromLines(IList<Line> lines)
        {
            return lines
                .SelectMany(s => Enumerable.Range(0, 2).Select(s.GetEndPoint))
                .ToList();
        }


        private Schema GetOrCreateSchema()
        {
            var schema = Schema.Lookup(_guid);
            // Lookup yields null when the schema is not yet registered in the session.
            if (schema == null || !schema.IsValidObject)
            {
                schema = CreateSchema();
            }

            return schema;
        }

        private Schema CreateSchema()
        {
            var schemaBuilder = new SchemaBuilder(_guid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetSchemaName("CreaseInTopo");
            schemaBuilder.AddArrayField(Field.Points.ToString(), typeof(XYZ))
                .SetSpec(SpecTypeId.Length);
            return schemaBuilder.Finish();
        }

        public IList<Line> GetSavedCreases(Element element)
        {
            if (!IsMarked(element))
            {
                return new List<Line>();
            }
            
            var schema = GetOrCreateSchema();
            Entity entity= element.GetEntity(schema);
            if (!IsEntityValid(entity))
            {
                return new List<Line>();    
            }

            // This literal must equal the name of Field.Points, which is used when writing.
            var points = entity.Get<IList<XYZ>>("Points", UnitTypeId.Feet);
            return CreateCresesFromPoints(points);
        }

        private IList<Line> CreateCresesFromPoints(IList<XYZ> points)
        {
            var lines = new List<Line>();
            // Steps over pairs, and an odd trailing point is dropped: 5 points give pairs (0,1)
            // and (2,3).
            for (int i = 0; i < points.Count - 1; i+=2)
            {
                var start = points[i];
                var end = points[i + 1];
                // Pairs closer than 0.0001 feet are skipped, because Line.CreateBound rejects
                // lines that short.
                if (start.DistanceTo(end) < 0.0001)
                {
                    continue;
                }
                
                lines.Add(Line.CreateBound(start, end));
            }

            return lines;
        }

        private bool IsEntityValid(Entity entity)
        {
            // GetEntity returns an empty entity rather than null when none is stored, and
            // IsValid() reports that entity as false.
            return entity != null && entity.IsValidObject && entity.IsValid() && entity.Schema != null;
        }

        public bool IsMarked(Element element)
        {
            return _filter.PassesFilter(element);
        }

        private enum Field
        {
            Points
        }
    }
}
