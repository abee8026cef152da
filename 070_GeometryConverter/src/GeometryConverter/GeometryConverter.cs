/*
 * Turns one Revit Solid or Mesh into either a list of profile loops or a straight wall. Each
 * constructor stores the geometry, and PossibleToRecognizeGeometry is true only for a Solid or
 * Mesh; GetProfile and TryCreateWall return null when it is false. GetProfile can replace the
 * stored mesh with a solid built from it, so a later TryCreateWall call then takes its solid path.
 * Helpers measure thickness and level offset from edge endpoints, rounding to _roundValue digits.
 */
#region Namespaces
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.IFC;
using AlignmentCreator.Others.MinimumBoundingBox;
using GeometryConverter.MeshFunctions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
#endregion

namespace GeometryConverter
{
    public partial class GeometryConverter
    {
        #region Fields
        private readonly Document _doc;
        private GeometryObject _geometryObject;
        /// <summary>
        /// Decimal digits used when merging near-equal points and grouping them by X and Y.
        /// </summary>
        private readonly int _roundValue = 3;
        /// <summary>
        /// Also false when GetGeometry finds zero or several candidates and returns null.
        /// </summary>
        public bool PossibleToRecognizeGeometry = true;
        #endregion

        #region Constructors
        public GeometryConverter(Document doc, GeometryObject geometryObject)
        {
            _geometryObject = geometryObject;
            _doc = doc;

            //Handle whether GeometryConverter can recognize the incoming geometryObject
            PossibleToRecognizeGeometry = geometryObject is Solid || geometryObject is Mesh ? true : false;
        }
        public GeometryConverter(Element element)
        {
            _doc = element.Document;
            _geometryObject = GetGeometry(element);

            //Handle whether GeometryConverter can recognize the incoming geometryObject
            PossibleToRecognizeGeometry = _geometryObject is Solid || _geometryObject is Mesh ? true : false;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gathers candidates from instance geometry and from the element's own geometry, and
        /// returns one only when exactly one is found. For example, an instance holding a big solid
        /// plus a mesh gives two candidates, so the result is null.
        /// </summary>
        private GeometryObject GetGeometry(Element element)
        {
            var options = new Options()
            {
                IncludeNonVisibleObjects = true,
                ComputeReferences = true,
            };
            var geometryObject = element.get_Geometry(options);

            // Applies only to solids inside geometry instances; top-level solids are filtered only
            // by having at least one face.
            const double minimalVolume = 4;
            var geoObjects = geometryObject
                .Where(x => x is GeometryInstance).Cast<GeometryInstance>()
                .SelectMany(x => x.GetInstanceGeometry().Where(geometryObject =>
                {
                    if (geometryObject is Solid solid)
                    {
                        if (solid.Volume >= minimalVolume) { return true; }
                    }
                    return geometryObject is Mesh;
                }))
                .ToList();

            // Only the single largest top-level solid is kept, so extra top-level solids never
            // count toward the candidate total.
            var bigSolids = geometryObject.OfType<Solid>()
                .OrderByDescending(x => x.Volume).Where(x => x.Faces.Cast<Face>().Any())
                .FirstOrDefault();
            if (bigSolids != null) { geoObjects.Add(bigSolids); }
            geoObjects.AddRange(geometryObject.OfType<Mesh>());

            if (geoObjects.Count == 1) { return geoObjects.First(); }
            else { return null; }
        }
        public List<CurveLoop> GetProfile(Level level)
        {
            if (PossibleToRecognizeGeometry is false) { return null; }
            _doc.Application.FailuresProcessing += Failures.FailuresProcessingHandler;

            var profile = new List<CurveLoop>();
            var vertices = new List<XYZ>();
            double thickness = 0;
            double offset = 0;
            bool closed = false;
            if (_geometryObject is Mesh mesh)
            {
                // If the mesh converts to a solid, the solid branch below handles it; otherwise
                // the profile comes from the mesh's flat boundaries.
                var solid = mesh.CreateSolid(out closed);
                if (solid != null)
                {
                    // Replaces the stored geometry, and the change persists for later calls on
                    // this instance.
                    _geometryObject = solid;
                }
                else
                {
                    profile = new MeshBoundaries(_doc, mesh).FlatBoundaries;
                    vertices = mesh.Vertices.ToList();
                }
            }
            if (_geometryObject is Solid solid0)
            {
                // The ExtrusionAnalyzer fallback runs only when this returns no loops. The base is
                // projected along Z onto the plane through the origin. Any failure is swallowed
                // and leaves the profile empty.
                profile = IsFlatSolid(solid0);
                if (profile.Any() is false)
                {
                    try
                    {
                        var extrusionAnalyzer = ExtrusionAnalyzer.Create(solid0, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero), XYZ.BasisZ);

                        profile = extrusionAnalyzer.GetExtrusionBase().GetEdgesAsCurveLoops().ToList();
                        vertices = Extensions.DistinctXYZ(solid0.Edges.Cast<Edge>().SelectMany(x => Enumerable.Range(0, 2).Select(i => x.AsCurve().GetEndPoint(i)).ToList()), _roundValue);
                    }
                    catch (Exception) { }
                }

                thickness = GetThickness(solid0);
                offset = GetOffsetFromLevel(solid0, level);
                // A single-face solid takes its vertices from that face's triangulation rather
                // than from its edges.
                if (solid0.Faces.Cast<Face>().Count().Equals(1))
                {
                    vertices = solid0.Faces.Cast<Face>().First().Triangulate().Vertices.ToList();
                    closed = true;
                }
            }

            // Sorts loops by their own area, largest first, so an enclosing boundary precedes the
            // holes inside it.
            profile = profile.OrderByDescending(x => ExporterIFCUtils.ComputeAreaOfCurveLoops(new List<CurveLoop>{ x})).ToList();

            return profile;
        }
        /// <summary>
        /// Builds the wall's location line from the smallest rectangle around the vertices in plan.
        /// Height is the Z span and the base offset is measured from the level. Any exception is
        /// written to Debug output and the method returns null.
        /// </summary>
        public Wall TryCreateWall(WallType wallType, Level level)
        {
            Wall wall = null;
            if (PossibleToRecognizeGeometry is false) return wall;

            try
            {
                var vertices = new List<XYZ>();
                if (_geometryObject is Mesh mesh)
                {
                    vertices = mesh.Vertices.ToList();
                }
                else if (_geometryObject is Solid solid)
                {
                    // Only solids whose faces are all planar give vertices; any curved face leaves
                    // the list empty, and no wall is made.
                    if (solid.Faces.Cast<Face>().All(x => x is PlanarFace))
                    {
                        var faceEdges = solid.Faces.Cast<Face>().SelectMany(x => x.GetEdgesAsCurveLoops());
                        var edges = faceEdges.SelectMany(x => x.ToList());
                        vertices = Extensions.DistinctXYZ(edges.SelectMany(x => Enumerable.Range(0, 2).Select(i => x.GetEndPoint(i))), _roundValue);
                    }
                }
                if (vertices.Any() is false) { return wall; }

                var z1 = vertices.Min(x => x.Z);
                var z2 = vertices.Max(x => x.Z);
                // Example: Z values from 10 to 20 with a level elevation of 8 give height 10 and
                // base offset 2.
                var height = Math.Abs(z2 - z1);
                var baseOffset = z1 - level.ProjectElevation;

                var flatVertices = vertices.Select(x => new Vector2d(x.X, x.Y)).ToArray();
                var flatRectangle = MinimalBoundingBox.Calculate(flatVertices);
                var points = flatRectangle.Points.Select(x => new XYZ(x.X, x.Y, 0)).ToList();

                var vertices0 = new List<XYZ>();
                // Compares two adjacent sides and joins the midpoints of the two short sides,
                // giving a centerline along the long side. Example: corners
                // (0,0),(0,1),(5,1),(5,0) have sides 1 and 5, so the line runs from (0,0.5) to
                // (5,0.5).
                var isPoint0IsLenght = points[0].DistanceTo(points[1]) < points[1].DistanceTo(points[2]);
                if (isPoint0IsLenght)
                {
                    vertices0.Add((points[0].Add(points[1])).Multiply(0.5));
                    vertices0.Add((points[2].Add(points[3])).Multiply(0.5));
                }
                else
                {
                    vertices0.Add((points[1].Add(points[2])).Multiply(0.5));
                    vertices0.Add((points[0].Add(points[3])).Multiply(0.5));
                }
                var line = Line.CreateBound(vertices0.First(), vertices0.Last()).TranslateToZero();
                // Wall.Create modifies the document, so it must run inside a transaction. If it
                // throws, the transaction is disposed without commit and the change is rolled
                // back.
                using (Transaction t = new Transaction(_doc))
                {
                    t.Start("Z");
                    wall = Wall.Create(_doc, line, wallType.Id, level.Id, height, baseOffset, false, false);
                    t.Commit();
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }
            return wall;
        }
        /// <summary>
        /// Groups the distinct vertices by rounded X and Y and takes the first group with two or
        /// more points. Its Z span is the thickness; for example, (0,0,0) and (0,0,3) give 3. If no
        /// such group exists, ToList on null throws and the method returns 0.
        /// </summary>
        private double GetThickness(Solid solid)
        {
            var vertices = Extensions.DistinctXYZ(solid.Edges.Cast<Edge>().SelectMany(x => Enumerable.Range(0, 2).Select(i => x.AsCurve().GetEndPoint(i)).ToList()), _roundValue);
            try
            {
                var group0 = vertices.GroupBy(x => new { X = Math.Round(x.X, _roundValue), Y = Math.Round(x.Y, _roundValue)}).Where(x => x.Count() >= 2).FirstOrDefault().ToList();
                var ordered = group0.OrderBy(x => x.Z).ToList();
                var size = Math.Abs(ordered.Last().Z - ordered.First().Z);

                return size;
            }
            catch { return 0; }
        }
        private double GetOffsetFromLevel(Solid solid, Level level)
        {
            XYZ highestVertex = null;
            // Picks the first face whose normal at UV (0,0) has a Z that rounds to zero, meaning a
            // vertical face.
            var normalX = solid.Faces.Cast<Face>().Where(x => Math.Round(x.ComputeNormal(new UV()).Z, _roundValue).Equals(0)).FirstOrDefault();
            if (normalX != null)
            {
                var edgeLoopsList = normalX.GetEdgesAsCurveLoops();
                IEnumerable<Curve> allCurves = edgeLoopsList.SelectMany(x => x.ToList());
                highestVertex = allCurves.SelectMany(x => Enumerable.Range(0, 2).Select(i => x.GetEndPoint(i)).ToList()).OrderByDescending(x => x.Z).First();
            }
            else 
            { 
                // With no vertical face, the highest endpoint of the first face is used instead.
                var edgeLoopsList = solid.Faces.Cast<Face>().First().GetEdgesAsCurveLoops();
                IEnumerable<Curve> allCurves = edgeLoopsList.SelectMany(x => x.ToList());
                highestVertex = allCurves.SelectMany(x => Enumerable.Range(0, 2).Select(i => x.GetEndPoint(i))).OrderByDescending(x => x.Z).FirstOrDefault();
            }
            double offset = 0;
            // The offset is the highest vertex's Z minus the level's project elevation; it stays 0
            // when no vertex was found.
            if (highestVertex != null) { offset = highestVertex.Z - level.ProjectElevation; }
            return offset;
        }
        /// <summary>
        /// Adds each distinct vertex as a shape point on the floor's slab shape editor and advances
        /// the progress bar by one per vertex. It returns early when the editor is null or invalid.
        /// </summary>
        private void CreateFloorBySheetSolid(Floor floor, List<XYZ> vertices, ProgressBar progressbar)
        {
            vertices = Extensions.DistinctXYZ(vertices, _roundValue);
            var sketchEditor = floor.SlabShapeEditor;
            if (sketchEditor?.IsValidObject is not true) { return; }

            foreach(var vertex in vertices)
            {
                progressbar.Value += 1;
                // A point the editor rejects is skipped, so the remaining points are still drawn.
                try { sketchEditor.DrawPoint(vertex); } catch { }
            }
        }
    }
}
#endregion
