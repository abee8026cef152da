/*
 * Saves a list of Revit curves on an element through extensible storage and rebuilds them later.
 * Save tessellates each curve, maps its points into the given topography coordinate system and
 * writes them into one flat XYZ array, with a separator point around every curve. A parallel int
 * array records where each separator sits. Get reads both arrays, cuts out the points between each
 * pair of consecutive separators and maps them back out of the system. It then rebuilds each run
 * as a line, an arc or a Hermite spline, dropping any run that cannot be built. The schema is
 * found by a fixed GUID, and either Save or Get creates it on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

namespace UltimateTopographyEditTool.Entities.StoragesNS.CurvesStorageNS
{
    internal class CurvesStorage : ICurvesStorage
    {
        /// <summary>
        /// Lets IsMarked check for an entity of this schema's GUID without reading or decoding the
        /// stored arrays.
        /// </summary>
        private readonly ExtensibleStorageFilter _filter;
        private Guid _guid = new Guid("9DDD8BE7-4392-4C4B-8D48-3E0DE0E00C25");
        /// <summary>
        /// Goes before the first curve and after every curve. Reading relies only on the positions
        /// in SeparatorIndexes, never on this value, so a real zero point inside a curve does no
        /// harm.
        /// </summary>
        private XYZ _pointsSeparator = XYZ.Zero;

        /// <summary>
        /// The enum names turn into schema field names through ToString, so renaming a member
        /// breaks reading data that was already saved.
        /// </summary>
        private enum Field
        {
            TesPoints,
            SeparatorIndexes
        }

        public CurvesStorage()
        {
            _filter = new ExtensibleStorageFilter(_guid);
        }

        private Schema GetOrCreateSchema()
        {
            var schema = GetSchema();

            if (schema == null)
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

            schemaBuilder.SetSchemaName("CurvesStorage");

            // XYZ array fields need a spec. Length makes Save and CollectCurves pass
            // UnitTypeId.Feet when writing and reading.
            schemaBuilder.AddArrayField(Field.TesPoints.ToString(), typeof(XYZ))
                .SetSpec(SpecTypeId.Length);

            schemaBuilder.AddArrayField(Field.SeparatorIndexes.ToString(), typeof(int));

            var schema = schemaBuilder.Finish();

            return schema;
        }

        private Schema GetSchema()
        {
            var schema = Schema.Lookup(_guid);

            return schema;
        }

        public void Save(Element elem, IList<Curve> curves, TopographyCoordinateSystem topographyCoordinateSystem)
        {
            var schema = GetOrCreateSchema();

            var entity = new Entity(schema);

            var (globalCurvesPoints, indexes) = GetTesPoints(curves, topographyCoordinateSystem);

            entity.Set(Field.TesPoints.ToString(), globalCurvesPoints, UnitTypeId.Feet);

            entity.Set(Field.SeparatorIndexes.ToString(), indexes);

            elem.SetEntity(entity);
        }

        private (IList<XYZ> globalCurvesPoints, IList<int> indexes) GetTesPoints(
            IList<Curve> curves,
            TopographyCoordinateSystem topographyCoordinateSystem)
        {
            // Index 0 and the leading separator mean every curve sits between two recorded
            // separators. For curves that tessellate to 3 and 2 points, the points are
            // [S,a,b,c,S,d,e,S] and the indexes are [0,4,7].
            var indexes = new List<int> { 0 };

            var globalCurvesPoints = new List<XYZ> { _pointsSeparator };

            foreach (var curve in curves)
            {
                var transformedGlobalCurvesPoints = curve.Tessellate()
                                                         .Select(topographyCoordinateSystem
                                                             .TransformToSystem)
                                                         .ToList();

                globalCurvesPoints.AddRange(transformedGlobalCurvesPoints);

                globalCurvesPoints.Add(_pointsSeparator);

                // Records the position of the separator just appended, which closes this curve's
                // run.
                indexes.Add(globalCurvesPoints.Count - 1);
            }

            return (globalCurvesPoints, indexes);
        }

        public IList<Curve> Get(Element elem, TopographyCoordinateSystem topographyCoordinateSystem)
        {
            // Reading also creates the schema if it is missing, so the lookup for the entity
            // cannot fail on a null schema.
            var schema = GetOrCreateSchema();

            var entity = elem.GetEntity(schema);

            // An element with no entity of this schema returns an empty list.
            if (!IsEntityValid(entity))
            {
                return new List<Curve>();
            }

            var curves = CollectCurves(entity, topographyCoordinateSystem);

            return curves;
        }

        public Guid Guid => _guid;

        public bool IsMarked(Element element)
        {
            return _filter.PassesFilter(element);
        }

        private bool IsEntityValid(Entity entity)
        {
            return entity != null && entity.IsValidObject && entity.IsValid() && entity.Schema != null;
        }

        private IList<Curve> CollectCurves(Entity entity, TopographyCoordinateSystem topographyCoordinateSystem)
        {
            var curves = new List<Curve>();

            var globalTesPoints = entity.Get<IList<XYZ>>(Field.TesPoints.ToString(), UnitTypeId.Feet).ToList();

            var indexes = entity.Get<IList<int>>(Field.SeparatorIndexes.ToString());

            int i = 0;

            // Walks consecutive separator pairs. The point count is the gap minus one, so [0,4,7]
            // gives 4-0-1=3 points and then 7-4-1=2 points. An empty saved list stores [0], so the
            // loop does not run.
            while (i < indexes.Count - 1)
            {
                int countOfPointsInCurve = indexes[i + 1] - indexes[i] - 1;

                // Runs with fewer than two points cannot form any curve and are skipped.
                if (countOfPointsInCurve < 2)
                {
                    i++;

                    continue;
                }

                int startIndex = indexes[i] + 1;

                var transformedGlobalCurvesPoints =
                    globalTesPoints.GetRange(startIndex, countOfPointsInCurve)
                                   .Select(topographyCoordinateSystem.TransformFromSystem)
                                   .ToList();

                var curve = GetCurve(transformedGlobalCurvesPoints);

                if (curve is not null)
                {
                    curves.Add(curve);
                }

                i++;
            }

            return curves;
        }

        /// <summary>
        /// Exactly two points become a line. Longer runs try an arc and then a spline.
        /// </summary>
        private Curve GetCurve(List<XYZ> globalCurvePoints)
        {
            if (globalCurvePoints.Count == 2)
            {
                return CreateLine(globalCurvePoints);
            }

            return CreateArcOrHermite(globalCurvePoints);
        }

        private Curve CreateArcOrHermite(List<XYZ> points)
        {
            // Fewer than three points cannot form an arc or a spline.
            if (points.Count < 3)
            {
                return null;
            }

            var curve = TryToCreateArc(points);

            if (curve == null)
            {
                curve = CreateHermiteSpline(points);
            }

            return curve;
        }

        private Curve TryToCreateArc(List<XYZ> points)
        {
            // Arcs are only attempted with six or more tessellated points. Shorter runs go
            // straight to a spline.
            if (points.Count < 6)
            {
                return null;
            }

            try
            {
                // The arc passes through the first point, the last point and the second point. It
                // is kept only if every point projects onto it within 0.0001 feet. Otherwise null
                // makes the caller fall back to a spline.
                var arc = Arc.Create(points.FirstOrDefault(),
                                     points.LastOrDefault(),
                                     points[1]);

                var isArcAcceptable = points.All(x => arc.Project(x).XYZPoint.DistanceTo(x) < 0.0001);

                return isArcAcceptable ? arc : null;
            }
            catch
            {
                // Any exception from building or projecting the arc also falls back to the spline.
                return null;
            }
        }

        private Curve CreateHermiteSpline(List<XYZ> globalCurvePoints)
        {
            try
            {
                // Builds a non-periodic spline through the points. If it throws, null makes
                // CollectCurves drop this run.
                return HermiteSpline.Create(globalCurvePoints, false);
            }
            catch
            {
                return null;
            }
        }

        private Curve CreateLine(List<XYZ> globalCurvePoints)
        {
            if (globalCurvePoints.Count < 2)
            {
                return null;
            }

            // Endpoints closer than 0.0001 feet give null instead of a line, so the run is
            // dropped.
            double epsilon = 0.0001;

            var length = globalCurvePoints[0].DistanceTo(globalCurvePoints[1]);

            if (length < epsilon)
            {
                return null;
            }

            return Line.CreateBound(globalCurvePoints[0],
                                    globalCurvePoints[1]);
        }
    }
}
