/*
 * Keeps a triangulated terrain surface made of MeshPoint and MeshTriangle objects and indexes both
 * with R-trees, so lookups go by flat XY rectangles. The surface can be built from a Revit Mesh,
 * from a closed loop of lines by ear clipping, or from a copy of other triangles. After that it is
 * edited by adding points or deleting them. A new point is snapped onto a nearby border, split
 * into the triangle that contains it, or fanned onto the outside. New triangles then go through an
 * edge-flip pass driven by circle tests. Each add and each remove must update both the collection
 * and its R-tree with the same rectangle, because lookups use the trees and enumeration and export
 * use the collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using EnvTopo.Entities.EarClipperNS;
using EnvTopo.Entities.RectangleCreatorNS;
using EnvTopo.Entities.RTreeXYZComparerNS;
using EnvTopo.Entities.TrianglesVisualiserNS;
using EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils;
using EnvTopo.IoC;
using EnvTopo.Tools;
using RTree;
using Rectangle = RTree.Rectangle;

namespace EnvTopo.GeometryEntities
{
    public class EnvMesh
    {
        /// <summary>
        /// Points in insertion order, mirrored by _meshPointsTree. GetThreePointLieNotOnOneLine
        /// depends on this order, since it seeds the first triangle from the first two entries.
        /// </summary>
        private IList<MeshPoint> _meshPoints;
        /// <summary>
        /// Triangles keyed by their Rectangle. Delete needs the same rectangle that Add used, so it
        /// must stay in step with _meshTriangles.
        /// </summary>
        private RTree<MeshTriangle> _meshTrianglesTree;
        /// <summary>
        /// Points keyed by their Rectangle. GetClosestPoint and IsAnyPointClose query this tree
        /// instead of scanning _meshPoints.
        /// </summary>
        private RTree<MeshPoint> _meshPointsTree;
        /// <summary>
        /// The live triangle set. IsEmpty, export and border queries enumerate it, and
        /// ReshapeNonConvexTriangles tests membership to skip triangles that an earlier flip
        /// already replaced.
        /// </summary>
        private HashSet<MeshTriangle> _meshTriangles;
        /// <summary>
        /// Resolved once from the IoC container and used to build the query rectangles around
        /// points and lines.
        /// </summary>
        private IRectangleCreator _rectangleCreator;
        /// <summary>
        /// Hands out point ids. Every new MeshPoint takes one, including the temporary probe that
        /// IsPointInside builds.
        /// </summary>
        private readonly Counter _counter;
        private readonly List<Curve> _sketchCurves;
        /// <summary>
        /// Used only by DrawAllTriangles and DrawAllPoints to render the current contents.
        /// </summary>
        private readonly ITrianglesVisualiser _visualiser;
        /// <summary>
        /// Used once, to merge Revit mesh vertices that lie closer than MinDistanceBetweenPoints
        /// before they become MeshPoints.
        /// </summary>
        private readonly IRTreeXYZComparer _pointsComparer;
        /// <summary>
        /// When false, InsertPoint rejects any point that is neither near a border nor inside a
        /// triangle, so the outline of the surface cannot grow.
        /// </summary>
        public bool AllowModifyShape { get; set; }

        public Counter Counter => _counter;

        /// <summary>
        /// Raised by AddPoint, AddPoints and DeletePoint after a successful change. Constructors,
        /// Divide and DeletePointsWithoutFilling do not raise it, but callers can raise it through
        /// OnGeometryChangedEvent.
        /// </summary>
        public event EnvMeshDelegate GeometryChangedEvent;

        /// <summary>
        /// Points closer than this in XY are rejected as duplicates. It also limits how far a point
        /// is snapped onto a border and sizes the query rectangles.
        /// </summary>
        public double MinDistanceBetweenPoints { get; }


        public double IsogypsumStep { get; }

        /// <summary>
        /// Every other constructor chains here, so all collections exist and all services are
        /// resolved before any point or triangle is added.
        /// </summary>
        public EnvMesh(double minDistanceBetweenPoints)
        {
            AllowModifyShape = true;
            MinDistanceBetweenPoints = minDistanceBetweenPoints;
            IsogypsumStep = 0.2;
            _counter = new Counter();
            _meshPoints = new List<MeshPoint>();
            _rectangleCreator = IoCContainer.MainResolve<IRectangleCreator>();
            _visualiser = IoCContainer.MainResolve<ITrianglesVisualiser>();
            _meshTrianglesTree = new RTree<MeshTriangle>();
            _pointsComparer = IoCContainer.MainResolve<IRTreeXYZComparer>();
            _meshPointsTree = new RTree<MeshPoint>();
            _meshTriangles = new HashSet<MeshTriangle>();
            _sketchCurves = new List<Curve>();
        }

        /// <summary>
        /// Builds a mesh from another mesh's triangles without sharing its MeshPoint objects. Each
        /// distinct source point gets a fresh copy with a new id, and each triangle is rebuilt over
        /// those copies. Divide uses this for each piece.
        /// </summary>
        public EnvMesh(IList<MeshTriangle> meshTriangles, double minDistanceBetweenPoints) : this(minDistanceBetweenPoints)
        {
            // Points are copied and indexed first, because RebuildTriangle looks each source point
            // up in the returned dictionary.
            var pointsDict = CopyPointsToDict(meshTriangles);
            var rebuildTriangles = RebuildTriangles(meshTriangles, pointsDict);

            AddTrianglesToStructure(rebuildTriangles);
        }

        /// <summary>
        /// Uses the start point of each line as a polygon vertex. Each line's end point is assumed
        /// to be the next line's start, so the loop closes.
        /// </summary>
        public EnvMesh(IList<Line> polygon, double minDistanceBetwwenPoints) : this(minDistanceBetwwenPoints)
        {
            List<MeshPoint> meshPoints =
                polygon.Select(s => s.GetEndPoint(0))
                    .ToList()
                    .Select(s => CreateAndAddMeshPoint(s.ToEnvPoint())).ToList();

            // Links consecutive vertices and wraps the last back to the first. With 3 vertices the
            // pairs are 0-1, 1-2 and 2-0.
            for (int num = 0; num < meshPoints.Count; num++)
            {
                int nextPointIndex = num == meshPoints.Count - 1 ? 0 : num + 1;
                meshPoints[num].Connect(meshPoints[nextPointIndex], this);
            }

            var earClipper = new EarClipper(null);
            // The ear clipper gets the connected vertices and returns the triangles, which are
            // then indexed. No flip pass runs here.
            var trianglesPoints = earClipper.Triangulate(meshPoints, this);

            AddTrianglesToStructure(trianglesPoints);
        }

        /// <summary>
        /// Removes each matched point together with every triangle around it and leaves the hole
        /// open. No event is raised.
        /// </summary>
        public void DeletePointsWithoutFilling(IList<XYZ> points)
        {
            foreach (var xyz in points) DeletePointWithoutFilling(xyz);
        }

        /// <summary>
        /// An input with no stored point within snapping range of it in XY is ignored.
        /// </summary>
        private void DeletePointWithoutFilling(XYZ point)
        {
            MeshPoint closestMeshPoint = GetClosestPoint(point.ToEnvPoint());
            if (closestMeshPoint == null) return;

            IList<MeshTriangle> connectedTriangles = closestMeshPoint.GetConnectedTriangles();
            RemoveTriangles(connectedTriangles);
            DeletePointFromLists(closestMeshPoint);
        }

        private IList<MeshTriangle> RebuildTriangles(IList<MeshTriangle> meshTriangles,
            Dictionary<MeshPoint, MeshPoint> pointsDict)
        {
            var rebuildTriangles = meshTriangles.Select(s => RebuildTriangle(s, pointsDict)).ToList();

            return rebuildTriangles;
        }

        private MeshTriangle RebuildTriangle(MeshTriangle meshTriangle, Dictionary<MeshPoint, MeshPoint> pointsDict)
        {
            var points = meshTriangle.Points.Select(s => pointsDict[s]).ToList();

            return new MeshTriangle(points, this);
        }

        /// <summary>
        /// ToHashSet merges the references that neighbouring triangles share. For two triangles
        /// with a common edge, 6 point references become 4 copies with 4 new ids. Each copy is
        /// indexed before any triangle is rebuilt.
        /// </summary>
        private Dictionary<MeshPoint, MeshPoint> CopyPointsToDict(IList<MeshTriangle> meshTriangles)
        {
            var points = meshTriangles.SelectMany(s => s.Points).ToHashSet().ToList();

            Dictionary<MeshPoint, MeshPoint> pointsDict = points.ToDictionary(x => x, x => new MeshPoint(
                x.Point,
                _counter.GetNextPointId(),
                MinDistanceBetweenPoints));
            foreach (var p in pointsDict.Values) AddPointToLists(p);

            return pointsDict;
        }

        /// <summary>
        /// A null mesh gives an empty surface. Vertices are merged and indexed first, because
        /// CollectTrianglesFromMesh maps each triangle vertex onto those stored points.
        /// </summary>
        public EnvMesh(Mesh mesh, double minDistanceBetweenPoints) : this(minDistanceBetweenPoints)
        {
            if (mesh == null) return;

            CollectMeshPointsFromMesh(mesh);

            CollectTrianglesFromMesh(mesh);
        }

        /// <summary>
        /// Walks the triangle indices from 0 to NumTriangles - 1.
        /// </summary>
        private void CollectTrianglesFromMesh(Mesh mesh)
        {
            int numTriangles = 0;
            while (numTriangles < mesh.NumTriangles)
            {
                Autodesk.Revit.DB.MeshTriangle meshTriangle = mesh.get_Triangle(numTriangles);
                AddMeshTriangleToStructure(meshTriangle);
                numTriangles++;
            }
        }

        /// <summary>
        /// Each Revit vertex is snapped to the nearest stored point in XY. A triangle is dropped if
        /// any of its vertices finds no point within snapping range.
        /// </summary>
        private void AddMeshTriangleToStructure(Autodesk.Revit.DB.MeshTriangle meshTriangle)
        {
            var triangleVertexes = Enumerable.Range(0, 3)
                .Select(s => meshTriangle.get_Vertex(s))
                .Select(s => GetClosestPoint(s.ToEnvPoint()));

            var points = triangleVertexes.Where(x => x != null).ToList();
            if (points.Count() != 3) return;

            MeshTriangle triangle = new MeshTriangle(points, this);
            AddTriangleToStructure(triangle);
        }

        private void CollectMeshPointsFromMesh(Mesh mesh)
        {
            var points = mesh.Vertices.Select(s => s.ToEnvPoint()).ToList();
            var distinctPoints = _pointsComparer.InitialiseAndDistinct(points, MinDistanceBetweenPoints, true);
            foreach (var envPoint in distinctPoints) CreateAndAddMeshPoint(envPoint);
        }

        /// <summary>
        /// Tries every point before raising the event, so the event fires at most once, and only if
        /// at least one point was accepted. An empty list returns false, because All over no items
        /// is true.
        /// </summary>
        public bool AddPoints(IList<XYZ> points)
        {
            List<bool> isPointAdded = new List<bool>();
            for (int num = 0; num < points.Count; num++)
            {
                bool res = AddPointWithoutEvent(points[num]);
                isPointAdded.Add(res);
            }

            if (isPointAdded.All(x => x == false)) return false;

            OnGeometryChangedEvent();
            return true;
        }

        public bool AddPoint(XYZ point)
        {
            bool isPointAdded = AddPointWithoutEvent(point);
            if (isPointAdded == false) return false;

            OnGeometryChangedEvent();

            return true;
        }

        /// <summary>
        /// Elevation is kept in the point, but the proximity test ignores Z. The point is indexed
        /// before insertion, and AddPointToTopology removes it again if insertion fails.
        /// </summary>
        private bool AddPointWithoutEvent(XYZ point)
        {
            EnvPoint flatPoint = point.ToEnvPoint();

            if (IsAnyPointClose(flatPoint, MinDistanceBetweenPoints)) return false;

            MeshPoint meshPoint = CreateAndAddMeshPoint(flatPoint);

            return TryToAddPoint(meshPoint);
        }

        /// <summary>
        /// Creates the point with a fresh id and indexes it. It does not connect the point to any
        /// triangle.
        /// </summary>
        private MeshPoint CreateAndAddMeshPoint(EnvPoint envPoint)
        {
            MeshPoint meshPoint = new MeshPoint(envPoint, _counter.GetNextPointId(), MinDistanceBetweenPoints);
            AddPointToLists(meshPoint);
            return meshPoint;
        }

        /// <summary>
        /// Both structures get the point under the same rectangle, which DeletePointFromLists
        /// relies on when it deletes.
        /// </summary>
        private void AddPointToLists(MeshPoint meshPoint)
        {
            _meshPoints.Add(meshPoint);
            _meshPointsTree.Add(meshPoint.Rectangle, meshPoint);
        }

        private void DeletePointFromLists(MeshPoint meshPoint)
        {
            _meshPoints.Remove(meshPoint);
            _meshPointsTree.Delete(meshPoint.Rectangle, meshPoint);
        }

        private void DeletePointsFromLists(IList<MeshPoint> meshPoints)
        {
            foreach (var meshPoint in meshPoints) DeletePointFromLists(meshPoint);
        }

        /// <summary>
        /// Returns false when no stored point lies within snapping range of the input in XY.
        /// Otherwise it removes the point, patches the surface and raises the event.
        /// </summary>
        public bool DeletePoint(XYZ point)
        {
            EnvPoint flatPoint = point.ToEnvPoint();
            MeshPoint closestMeshPoint = GetClosestPoint(flatPoint);
            if (closestMeshPoint == null) return false;

            RemovePointFromStructure(closestMeshPoint);

            OnGeometryChangedEvent();

            return true;
        }

        /// <summary>
        /// A border point has no closed ring of triangles around it, so it cannot be filled like a
        /// hole. Its neighbourhood is rebuilt by reinsertion instead.
        /// </summary>
        private void RemovePointFromStructure(MeshPoint point)
        {
            if (point.IsBorderPoint()) RemoveBorderPoint(point);
            else RemoveInnerTriangle(point);
        }

        /// <summary>
        /// Removes the point, all of its neighbours and every triangle touching any neighbour, then
        /// reinserts each neighbour as a new point with a new id. A neighbour whose reinsertion
        /// fails, for example when AllowModifyShape is false and it falls outside, is dropped.
        /// </summary>
        private void RemoveBorderPoint(MeshPoint point)
        {
            IList<MeshPoint> connectedPoints = point.GetConnectedPoints();
            // The triangles are collected before anything is removed, while the point connections
            // that GetConnectedTriangles reads are still in place.
            IList<MeshTriangle> triangles = connectedPoints.SelectMany(s => s.GetConnectedTriangles()).ToHashSet()
                .ToList();

            DeletePointsFromLists(connectedPoints);
            RemoveTriangles(triangles);
            DeletePointFromLists(point);

            foreach (var p in connectedPoints)
                AddPointWithoutEvent(new XYZ(p.FlatPoint.X, p.FlatPoint.Y, p.Elevation));
        }

        /// <summary>
        /// Removes an inner point and its fan of triangles, then fills the hole. The fan is read
        /// before removal, and its outer ring is ordered into a clockwise polygon for
        /// RetriangulateHole.
        /// </summary>
        private void RemoveInnerTriangle(MeshPoint point)
        {
            IList<MeshTriangle> connectedTriangles = point.GetConnectedTriangles();
            DeletePointFromLists(point);
            RemoveTriangles(connectedTriangles);
            var holeBorders = GetHoleBorders(connectedTriangles);
            var selectedPoints = OrderPointsByConnection(holeBorders);
            RetriangulateHole(selectedPoints);
        }

        /// <summary>
        /// Keeps only the borders that occur once among the removed triangles, grouped by equality.
        /// For a point with 5 triangles there are 15 borders. The 5 spokes each occur twice and are
        /// dropped, which leaves the 5-edge outer ring.
        /// </summary>
        private IList<MeshBorder> GetHoleBorders(IList<MeshTriangle> connectedTriangles)
        {
            var res = connectedTriangles.SelectMany(s => s.Borders)
                .GroupBy(x => x).Where(x => x.Count() == 1).Select(s => s.Key).ToList();
            return res;
        }

        /// <summary>
        /// Picks the rebuild strategy: reinsertion when the points lie on the outer border,
        /// retriangulation as a hole otherwise.
        /// </summary>
        private void CreateNewTrianglesFromPoints(IList<MeshPoint> points, bool isBorderPoint)
        {
            if (isBorderPoint) RePastePoints(points);
            else RetriangulateHole(points);
        }

        /// <summary>
        /// Does the same as RemoveBorderPoint without a centre point. Every triangle touching any
        /// of the points is removed, and each point is re-added with a fresh id.
        /// </summary>
        private void RePastePoints(IList<MeshPoint> points)
        {
            var triangles = points.SelectMany(s => s.GetConnectedTriangles()).ToHashSet().ToList();
            DeletePointsFromLists(points);
            RemoveTriangles(triangles);

            foreach (var p in points)
                AddPointWithoutEvent(new XYZ(p.FlatPoint.X, p.FlatPoint.Y, p.Elevation));
        }

        /// <summary>
        /// Fills the hole, indexes the new triangles, then runs the flip pass so they fit the
        /// triangles around them.
        /// </summary>
        private void RetriangulateHole(IList<MeshPoint> meshPoints)
        {
            var holeTriangles = GetTrianglesFormPoints(meshPoints);
            AddTrianglesToStructure(holeTriangles);
            ReshapeNonConvexTriangles(holeTriangles);
        }

        /// <summary>
        /// Fewer than 3 points give nothing. Exactly 3 give one triangle, kept only if valid. More
        /// points go to the ear clipper.
        /// </summary>
        private IList<MeshTriangle> GetTrianglesFormPoints(IList<MeshPoint> points)
        {
            if (points.Count < 3) return new List<MeshTriangle>();

            if (points.Count == 3)
            {
                var list = new List<MeshTriangle>();
                list.Add(new MeshTriangle(points, this));
                return list.Where(x => x.IsValid).ToList();
            }

            var earClipper = new EarClipper(null);
            var trianglesPoints = earClipper.Triangulate(points, this);

            return trianglesPoints;
        }

        /// <summary>
        /// Walks the ring border by border. It starts at the first border's EndPoint and each time
        /// picks a remaining border that contains the last point, then takes its other point. For
        /// AB, BC, CA this gives B, then C through BC, then A through CA. The loop runs Count - 1
        /// times, so n borders give n points and the closing border is never used.
        /// </summary>
        private IList<MeshPoint> OrderPointsByConnection(IList<MeshBorder> holeBorders)
        {
            var borders = holeBorders.ToList();

            var selBorder = borders.FirstOrDefault();
            borders.Remove(selBorder);
            List<MeshPoint> result = new List<MeshPoint>
            {
                selBorder.EndPoint
            };

            for (int counter = 1; counter < holeBorders.Count(); counter++)
            {
                var selectedBorder = borders.FirstOrDefault(x => x.Points.Contains(result.LastOrDefault()));
                borders.Remove(selectedBorder);
                var selectedPoint = selectedBorder.Points.FirstOrDefault(x => x != result.LastOrDefault());
                result.Add(selectedPoint);
            }

            return OrderClockwise(result);
        }

        /// <summary>
        /// The result is clockwise as measured by IsClockwise, which is the orientation
        /// RetriangulateHole passes to the ear clipper.
        /// </summary>
        private IList<MeshPoint> OrderClockwise(List<MeshPoint> result)
        {
            if (IsClockwise(result) == false) return Reverse(result);

            return result;
        }

        /// <summary>
        /// Element i takes the item at Count - 1 - i, which reverses the list.
        /// </summary>
        private IList<MeshPoint> Reverse(List<MeshPoint> result)
        {
            return result.Select((s, index) => result[result.Count - 1 - index]).ToList();
        }

        /// <summary>
        /// Sums (x2 - x1) * (y2 + y1) over every edge, wrapping at the end. A positive sum means
        /// clockwise with Y pointing up. For (0,0),(0,1),(1,1),(1,0) only the top edge adds
        /// anything, 1 * 2, so the sum is 2 and the result is true. A zero sum from collinear
        /// points counts as not clockwise.
        /// </summary>
        private bool IsClockwise(List<MeshPoint> result)
        {
            double sum = 0;
            for (int counter = 0; counter < result.Count(); counter++)
            {
                int index = counter == result.Count() - 1 ? 0 : counter + 1;
                MeshPoint p1 = result[counter];
                MeshPoint p2 = result[index];
                sum += (p2.FlatPoint.X - p1.FlatPoint.X) * (p2.FlatPoint.Y + p1.FlatPoint.Y);
            }

            return sum > 0;
        }

        /// <summary>
        /// Compares in XY only. Candidates must fall inside a rectangle sized by
        /// MinDistanceBetweenPoints and lie closer than the fixed 0.2, and the nearest one wins.
        /// With no candidate the default tuple yields a null point.
        /// </summary>
        private MeshPoint GetClosestPoint(EnvPoint envPoint)
        {
            EnvPoint flatPoint = new EnvPoint(envPoint.X, envPoint.Y, 0);
            var acceptRectangle = _rectangleCreator.GetRectangle(flatPoint, MinDistanceBetweenPoints, false);
            var rtreeSelectedPoints = _meshPointsTree.Intersects(acceptRectangle)
                .Select(x => (point: x, distance: x.GetDistanceToFlatPoint(flatPoint)))
                .Where(x => x.distance < 0.2)
                .OrderBy(x => x.distance);

            return rtreeSelectedPoints.FirstOrDefault().point;
        }

        private void DrawAllTriangles()
        {
            _visualiser.Visualise(_meshTriangles.ToList());
        }

        private void DrawAllPoints()
        {
            _visualiser.Visualise(_meshPoints);
        }

        /// <summary>
        /// Splits the surface into connected pieces, each built as an independent copy. The working
        /// set is a copy, so this mesh is left unchanged. Each loop takes any remaining triangle as
        /// a seed.
        /// </summary>
        public IList<EnvMesh> Divide(int maxTrianglesCount)
        {
            EnvMesh triangle;
            List<EnvMesh> envMeshList = new List<EnvMesh>();
            var meshTriangles = _meshTriangles.ToHashSet();
            while (meshTriangles.Any())
            {
                MeshTriangle triangle1 = meshTriangles.FirstOrDefault();
                meshTriangles.Remove(triangle1);
                triangle = new EnvMesh(CollectConnected(triangle1, meshTriangles, maxTrianglesCount),
                    MinDistanceBetweenPoints);
                envMeshList.Add(triangle);
            }

            return envMeshList;
        }

        /// <summary>
        /// Depth-first flood fill over neighbouring triangles. Each collected triangle is removed
        /// from the shared set so later pieces cannot take it. The limit is checked only before
        /// each pop, so a piece can exceed it: with a limit of 2, a seed with 3 neighbours yields 4
        /// triangles.
        /// </summary>
        private IList<MeshTriangle> CollectConnected(MeshTriangle first, HashSet<MeshTriangle> set,
            int maxTrianglesCount)
        {
            Stack<MeshTriangle> triangleQueue = new Stack<MeshTriangle>();
            List<MeshTriangle> initTriangles = new List<MeshTriangle>();
            triangleQueue.Push(first);
            initTriangles.Add(first);
            while (triangleQueue.Any())
            {
                if (initTriangles.Count() > maxTrianglesCount) return initTriangles;

                var triangle = triangleQueue.Pop();

                var connectedTriangles = triangle.GetConnectedTriangles()
                    .Where(set.Contains)
                    .ToList();

                foreach (var meshTriangle in connectedTriangles)
                {
                    initTriangles.Add(meshTriangle);
                    set.Remove(meshTriangle);
                    triangleQueue.Push(meshTriangle);
                }
            }

            return initTriangles;
        }


        /// <summary>
        /// Builds a throwaway MeshPoint only to get its rectangle. It is never indexed, but it
        /// still uses up a counter id. Points on a triangle edge count as inside.
        /// </summary>
        public bool IsPointInside(XYZ point)
        {
            MeshPoint meshPoint = new MeshPoint(point.ToEnvPoint(), _counter.GetNextPointId(), MinDistanceBetweenPoints);
            return _meshTrianglesTree.Intersects(meshPoint.Rectangle)
                .Any(x => x.IsPointInsideOrInBorder(meshPoint));
        }

        /// <summary>
        /// A new random GUID is generated on each call, so repeated calls give different ids for
        /// the same surface.
        /// </summary>
        public ExternallyTaggedGeometryObject GetExternallyTaggedGeometryObject()
        {
            var mesh = CreateMesh();
            return new ExternallyTaggedNonBRep(
                new ExternalGeometryId(Guid.NewGuid().ToString()), mesh);
        }

        /// <summary>
        /// Ordered into chains by OrderCurves2. Borders with no line are skipped, and any curve in
        /// a chain that is not a Line is dropped.
        /// </summary>
        public IList<IList<Line>> GetBorders()
        {
            var lines = GetTopoBorders().Select(s => s.Line).Where(x => x != null).Cast<Curve>().ToList();
            var orders = new GeomUtils().OrderCurves2(lines);

            return orders.Select(s => (IList<Line>)s.Where(x => x is Line).Cast<Line>().ToList()).ToList();
        }

        /// <summary>
        /// Returns the isogyps first, then the mesh if one could be built, then one Revit Point for
        /// each stored point.
        /// </summary>
        public IList<GeometryObject> CollectGeomObjects()
        {
            Mesh mesh;
            IList<GeometryObject> list = CollectIsogyps();
            if ((mesh = CreateMesh()) != null)
            {
                list.Add(mesh);
            }

            IList<GeometryObject> geomPoints = GetGeomPoints();
            return list.Concat(geomPoints).ToList();
        }

        /// <summary>
        /// The HashSet lists a border shared by two triangles only once.
        /// </summary>
        private IList<GeometryObject> GetLineBorders()
        {
            var borders = _meshTriangles.SelectMany(s => s.Borders).ToHashSet();
            return borders.Select(s => s.Line).Where(x => x != null).Cast<GeometryObject>().ToList();
        }

        private IList<GeometryObject> GetGeomPoints()
        {
            return _meshPoints.Select(s => s.Point.ToXYZ()).Select(Point.Create).Cast<GeometryObject>().ToList();
        }

        private IList<GeometryObject> CollectIsogyps()
        {
            return _meshTriangles.SelectMany(s => s.Isogyps).Cast<GeometryObject>().ToList();
        }

        /// <summary>
        /// Adds every triangle's TessellatedFace into one connected face set. Fallback Mesh lets
        /// the build return a mesh when a solid cannot be made. The result is null when no Mesh
        /// comes back or any step throws.
        /// </summary>
        public Mesh CreateMesh()
        {
            try
            {
                var tessellatedFaces = _meshTriangles.Select(s => s.TessellatedFace).ToList();
                var builder = new TessellatedShapeBuilder();
                builder.OpenConnectedFaceSet(true);
                foreach (var tessellatedFace in tessellatedFaces) builder.AddFace(tessellatedFace);

                builder.CloseConnectedFaceSet();
                builder.Fallback = TessellatedShapeBuilderFallback.Mesh;
                builder.Target = TessellatedShapeBuilderTarget.Solid;
                builder.Build();
                var list = builder.GetBuildResult().GetGeometricalObjects();
                return list.FirstOrDefault(x => x is Mesh) as Mesh;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Public so callers can signal a change that was made without the event, such as
        /// DeletePointsWithoutFilling.
        /// </summary>
        public void OnGeometryChangedEvent()
        {
            GeometryChangedEvent?.Invoke(this);
        }

        /// <summary>
        /// While there are no triangles, points are only stored, and the call reports success even
        /// when fewer than 3 points exist yet. The third stored point triggers the seed triangle.
        /// </summary>
        private bool TryToAddPoint(MeshPoint meshPoint)
        {
            if (IsEmpty())
            {
                AddPointToEmpty();
                return true;
            }

            return AddPointToTopology(meshPoint);
        }

        /// <summary>
        /// On failure the point is removed again so no stored point is left without triangles. New
        /// triangles are indexed before the flip pass, because the flip looks up neighbours through
        /// the indexed structure.
        /// </summary>
        private bool AddPointToTopology(MeshPoint meshPoint)
        {
            IList<MeshTriangle> newTriangles = InsertPoint(meshPoint);
            if (newTriangles.Any() == false)
            {
                DeletePointFromLists(meshPoint);
                return false;
            }

            AddTrianglesToStructure(newTriangles);
            ReshapeNonConvexTriangles(newTriangles);

            return true;
        }

        /// <summary>
        /// Only triangles whose rectangles meet the point's rectangle are considered. The order
        /// matters: snapping to a nearby border comes first, so a point very close to an edge is
        /// not split into a sliver triangle inside it.
        /// </summary>
        private IList<MeshTriangle> InsertPoint(MeshPoint meshPoint)
        {
            List<MeshTriangle> allTriangles = _meshTrianglesTree.Intersects(meshPoint.Rectangle).ToList();

            MeshBorder closeBorder = GetCloseBorder(allTriangles, meshPoint);
            if (closeBorder != null) return PastePointIntoBorder(closeBorder, meshPoint);

            MeshTriangle containsTriangle = GetContainsTriangle(allTriangles, meshPoint);
            if (containsTriangle != null) return PastePointInTriangle(containsTriangle, meshPoint);

            if (AllowModifyShape == false)
            {
                IList<MeshTriangle> meshTriangles = new List<MeshTriangle>();
                return meshTriangles;
            }

            return InsertPointOutside(meshPoint);
        }

        /// <summary>
        /// For a point outside the surface, joins it to every outer border it can see, then fills
        /// the gaps between neighbouring fan triangles with connecting triangles.
        /// </summary>
        private IList<MeshTriangle> InsertPointOutside(MeshPoint meshPoint)
        {
            IList<MeshBorder> allBorders = GetTopoBorders();
            IList<MeshBorder> visibleBorders = GetVisibleBorders(allBorders, meshPoint);
            IList<MeshTriangle> directTriangles = CreateDirectTriangles(visibleBorders, meshPoint);
            IList<MeshTriangle> angleTriangles = CreateAngleTriangles(directTriangles, meshPoint);

            return directTriangles.Concat(angleTriangles).ToList();
        }

        /// <summary>
        /// Needs at least 2 direct triangles. Consecutive triangles are paired with wrap-around, so
        /// 3 triangles give the pairs (0,1), (1,2) and (2,0). Pairs that produce no triangle or an
        /// invalid one are skipped.
        /// </summary>
        private IList<MeshTriangle> CreateAngleTriangles(IList<MeshTriangle> directTriangles, MeshPoint meshPoint)
        {
            if (directTriangles.Any() == false) return new List<MeshTriangle>();

            IList<MeshTriangle> orderTriangles = OrderTrianglesCounterClockWise(directTriangles, meshPoint);

            var list = new List<MeshTriangle>();
            if (orderTriangles.Count < 2) return list;
            for (int counter = 0; counter < orderTriangles.Count; counter++)
            {
                int index = counter == orderTriangles.Count - 1 ? 0 : counter + 1;
                MeshTriangle orderTriangle1 = orderTriangles[counter];
                MeshTriangle orderTriangle2 = orderTriangles[index];

                MeshTriangle connectingTriangle = CreateConnectingTriangle(orderTriangle1, orderTriangle2, meshPoint);
                if (connectingTriangle != null && connectingTriangle.IsValid) list.Add(connectingTriangle);
            }

            return list;
        }

        /// <summary>
        /// Joins the first triangle's Item1 vertex, the next triangle's Item2 vertex and the new
        /// point. It returns null when the turn from the first direction to the next has a negative
        /// Z cross product. A zero product is left for the caller's IsValid check.
        /// </summary>
        private MeshTriangle CreateConnectingTriangle(MeshTriangle firstTriangle, MeshTriangle nextTriangle,
            MeshPoint meshPoint)
        {
            MeshPoint firstPoint = GetLeftAndRightPoints(firstTriangle, meshPoint).Item1;
            MeshPoint nextPoint = GetLeftAndRightPoints(nextTriangle, meshPoint).Item2;
            var iniDirection = (firstPoint.FlatPoint - meshPoint.FlatPoint).Normalize();
            var testDirection = (nextPoint.FlatPoint - meshPoint.FlatPoint).Normalize();
            var crossProduct = iniDirection.CrossProduct(testDirection);

            if (crossProduct.Z < 0) return null;

            MeshTriangle meshTriangle =
                new MeshTriangle(new List<MeshPoint> {firstPoint, nextPoint, meshPoint}, this);
            return meshTriangle;
        }

        /// <summary>
        /// Sorts the triangle's other two vertices by the angle between their direction from
        /// meshPoint and the direction to the triangle's center. The larger angle is returned first
        /// and the smaller second.
        /// </summary>
        private (MeshPoint leftPoint, MeshPoint rightPoint) GetLeftAndRightPoints(MeshTriangle triangle,
            MeshPoint meshPoint)
        {
            var iniDirection = (triangle.Center - meshPoint.FlatPoint).Normalize();
            List<MeshPoint> result = triangle.MeshPoints.Except(new List<MeshPoint> {meshPoint}).ToList();
            List<MeshPoint> list = result
                .OrderBy(x => iniDirection.AngleTo((x.FlatPoint - meshPoint.FlatPoint).Normalize()))
                .ToList();

            return (list.Last(), list.First());
        }

        /// <summary>
        /// Angles are measured from the first triangle's center direction, so that triangle scores
        /// 0 and stays first. An empty list would fail here, but the caller returns early in that
        /// case.
        /// </summary>
        private IList<MeshTriangle> OrderTrianglesCounterClockWise(IList<MeshTriangle> directTriangles,
            MeshPoint meshPoint)
        {
            var iniDirection = (directTriangles.FirstOrDefault().Center - meshPoint.FlatPoint).Normalize();
            return directTriangles.OrderBy(x => GetAngle(iniDirection, (x.Center - meshPoint.FlatPoint).Normalize()))
                .ToList();
        }

        private double GetAngle(EnvPoint iniDirection, EnvPoint testDirection)
        {
            return iniDirection.AngleTo(testDirection);
        }

        /// <summary>
        /// Makes one triangle from each visible border and the new point, keeping only valid ones.
        /// </summary>
        private IList<MeshTriangle> CreateDirectTriangles(IList<MeshBorder> visibleBorders, MeshPoint meshPoint)
        {
            List<MeshTriangle> triangles = new List<MeshTriangle>();
            foreach (MeshBorder visibleBorder in visibleBorders)
                triangles.Add(new MeshTriangle(new List<MeshPoint>
                    {
                        visibleBorder.StartPoint,
                        visibleBorder.EndPoint,
                        meshPoint
                    }
                    , this));
            return triangles.Where(x => x.IsValid).ToList();
        }

        /// <summary>
        /// Builds a fresh R-tree of the flat border lines on each call, so it reflects the borders
        /// passed in.
        /// </summary>
        private IList<MeshBorder> GetVisibleBorders(IList<MeshBorder> borders, MeshPoint meshPoint)
        {
            var rectangleCreator = IoCContainer.MainResolve<IRectangleCreator>();
            var tree = rectangleCreator
                .GetTree(borders.Select(s => s.FlatLine).ToList(), MinDistanceBetweenPoints);
            return borders.Where(x => IsVisible(x, tree, meshPoint)).ToList();
        }

        /// <summary>
        /// A border counts as visible when the segment from its midpoint to the new point crosses
        /// no other border.
        /// </summary>
        private bool IsVisible(MeshBorder meshBorder, RTree<EnvLine> tree, MeshPoint meshPoint)
        {
            return IsPointVisible(
                0.5 * (meshBorder.StartPoint.FlatPoint + meshBorder.EndPoint.FlatPoint),
                tree,
                meshPoint);
        }

        /// <summary>
        /// Crossings within 0.2 of the check point are ignored. This lets the border itself, which
        /// meets the segment at the midpoint at distance 0, and anything touching there pass. Any
        /// other crossing hides the border.
        /// </summary>
        private bool IsPointVisible(EnvPoint checkPoint, RTree<EnvLine> tree, MeshPoint meshPoint)
        {
            bool isPointVisible = true;
            EnvLine line = new EnvLine(checkPoint, meshPoint.FlatPoint);
            RTree.Rectangle acceptRectangle = _rectangleCreator.GetRectangle(line, MinDistanceBetweenPoints, false);
            var envLines = tree.Intersects(acceptRectangle).ToList();
            foreach (EnvLine envLine in envLines)
            {
                var intersectionPoint = envLine.Intersect(line);
                if (intersectionPoint != null)
                {
                    if (intersectionPoint.DistanceTo(checkPoint) < 0.2) continue;
                    isPointVisible = false;
                    break;
                }
            }

            return isPointVisible;
        }


        /// <summary>
        /// Collects each border once, then keeps those that IsTopoBorder reports as lying on the
        /// surface outline.
        /// </summary>
        private IList<MeshBorder> GetTopoBorders()
        {
            var borders = _meshTriangles.SelectMany(s => s.Borders).ToHashSet();
            return borders.Where(x => x.IsTopoBorder()).ToList();
        }

        /// <summary>
        /// Splits the containing triangle into three, one per border, all sharing the new point.
        /// The old triangle is removed here, and the caller indexes the new ones.
        /// </summary>
        private IList<MeshTriangle> PastePointInTriangle(MeshTriangle triangle, MeshPoint meshPoint)
        {
            List<MeshTriangle> newMeshTriangles = new List<MeshTriangle>();
            foreach (MeshBorder border in triangle.Borders)
            {
                MeshTriangle meshTriangle =
                    new MeshTriangle(new List<MeshPoint> {border.StartPoint, border.EndPoint, meshPoint}, this);
                newMeshTriangles.Add(meshTriangle);
            }

            RemoveTriangle(triangle);
            return newMeshTriangles;
        }

        private MeshTriangle GetContainsTriangle(List<MeshTriangle> meshTriangles, MeshPoint meshPoint)
        {
            return meshTriangles.FirstOrDefault(x => x.IsPointInside(meshPoint));
        }

        /// <summary>
        /// Moves the point onto the border line at its original elevation and swaps it in for the
        /// original point. The move is rejected when the projection falls within
        /// MinDistanceBetweenPoints of either end. For a border from (0,0) to (10,0) with 0.5, the
        /// point (4,0.1) projects to (4,0) and is accepted. The point (9.7,0.1) is 0.3 from the end
        /// and is rejected.
        /// </summary>
        private IList<MeshTriangle> PastePointIntoBorder(MeshBorder closeBorder, MeshPoint meshPoint)
        {
            EnvPoint projectPoint = closeBorder.FlatLine.Project(meshPoint.FlatPoint).result;
            if (projectPoint.DistanceTo(closeBorder.FlatLine.EndPoint) < MinDistanceBetweenPoints)
                return new List<MeshTriangle>(); 

            if (projectPoint.DistanceTo(closeBorder.FlatLine.StartPoint) < MinDistanceBetweenPoints)
                return new List<MeshTriangle>();

            MeshPoint projectedMeshPoint = new MeshPoint(new EnvPoint(projectPoint.X, projectPoint.Y, meshPoint.Elevation), _counter.GetNextPointId(), MinDistanceBetweenPoints);

            // The triangles are read before RemoveTriangles, which calls ReleaseBorders on each of
            // them.
            IList<MeshTriangle> triangles = closeBorder.Triangles;
            RemoveTriangles(triangles);
            AddPointToLists(projectedMeshPoint);
            DeletePointFromLists(meshPoint);
            return SplitTrianglesOnBorder(triangles, closeBorder, projectedMeshPoint);
        }

        private IList<MeshTriangle> SplitTrianglesOnBorder(IList<MeshTriangle> closeBorderTriangles,
            MeshBorder closeBorder, MeshPoint meshPoint)
        {
            return closeBorderTriangles.SelectMany(s => SplitOnBorder(s, closeBorder, meshPoint)).ToList();
        }

        /// <summary>
        /// Replaces the triangle with two that share the edge from the opposite vertex to the new
        /// point, one on each side.
        /// </summary>
        private IList<MeshTriangle> SplitOnBorder(MeshTriangle triangle, MeshBorder border, MeshPoint meshPoint)
        {
            var pointOpposite = triangle.GetOppositePoint(border);

            MeshTriangle firstTriangle = new MeshTriangle(
                new List<MeshPoint> {pointOpposite, meshPoint, border.StartPoint}, this);
            MeshTriangle secondTriangle = new MeshTriangle(
                new List<MeshPoint> {pointOpposite, meshPoint, border.EndPoint}, this);

            return new List<MeshTriangle> {firstTriangle, secondTriangle};
        }

        private void RemoveTriangles(IList<MeshTriangle> triangle)
        {
            foreach (var t in triangle) RemoveTriangle(t);
        }

        /// <summary>
        /// Deletes from the tree with the triangle's Rectangle, which must match the rectangle used
        /// when it was added.
        /// </summary>
        private void RemoveTriangle(MeshTriangle triangle)
        {
            _meshTrianglesTree.Delete(triangle.Rectangle, triangle);
            triangle.ReleaseBorders();
            _meshTriangles.Remove(triangle);
        }

        /// <summary>
        /// Returns the nearest border closer than MinDistanceBetweenPoints in XY, or null when the
        /// default tuple is reached. A border shared by two triangles appears twice, which does not
        /// change the choice.
        /// </summary>
        private MeshBorder GetCloseBorder(List<MeshTriangle> meshTriangles, MeshPoint meshPoint)
        {
            var borders = meshTriangles.SelectMany(s => s.Borders)
                .Select(s => (border: s, distance: s.FlatLine.Distance(meshPoint.FlatPoint)))
                .Where(x => x.distance < MinDistanceBetweenPoints).OrderBy(x => x.distance);
            MeshBorder selectedBorder = borders.FirstOrDefault().border;

            return selectedBorder;
        }

        /// <summary>
        /// The rectangle is sized by the property and the distance threshold comes from the
        /// argument. The only caller passes the property for both.
        /// </summary>
        private bool IsAnyPointClose(EnvPoint envPoint, double minDistanceBetweenPoints)
        {
            EnvPoint flatPoint = new EnvPoint(envPoint.X, envPoint.Y, 0);
            RTree.Rectangle acceptRectangle = _rectangleCreator.GetRectangle(flatPoint, MinDistanceBetweenPoints, false);
            return _meshPointsTree.Intersects(acceptRectangle)
                .Any(x => x.GetDistanceToFlatPoint(flatPoint) < minDistanceBetweenPoints);
        }

        /// <summary>
        /// Once 3 or more points are stored, a seed triangle is built from three of them. Every
        /// other stored point is then inserted normally and may be dropped. The ToList snapshot is
        /// needed because AddPointToTopology adds and removes entries in _meshPoints while this
        /// loop runs.
        /// </summary>
        private void AddPointToEmpty()
        {
            var selectedPoints = GetThreePointLieNotOnOneLine();
            if (selectedPoints.Count() < 3) return;

            MeshTriangle meshTriangle = CreateIniTriangle(selectedPoints);
            if (meshTriangle.IsValid == false) return;
            AddTriangleToStructure(meshTriangle);
            foreach (var p in _meshPoints.Except(selectedPoints).ToList()) AddPointToTopology(p);
        }

        private void AddTrianglesToStructure(IList<MeshTriangle> triangles)
        {
            foreach (var triangle in triangles) AddTriangleToStructure(triangle);
        }

        private void AddTriangleToStructure(MeshTriangle triangle)
        {
            _meshTriangles.Add(triangle);
            _meshTrianglesTree.Add(triangle.Rectangle, triangle);
        }

        private MeshTriangle CreateIniTriangle(IList<MeshPoint> points)
        {
            if (points.Count < 3) return MeshTriangle.GetInvalid();

            MeshTriangle meshTriangle = new MeshTriangle(points, this);
            return meshTriangle;
        }

        /// <summary>
        /// Takes the first two stored points as a base direction. From the rest it picks the point
        /// whose direction from the first point makes an angle closest to 1.5 with that base. For
        /// (0,0),(1,0),(2,0.1),(0,1) the angles are about 0.05 and 1.57, so (0,1) is chosen.
        /// </summary>
        private IList<MeshPoint> GetThreePointLieNotOnOneLine()
        {
            if (_meshPoints.Count < 3) return new List<MeshPoint>();

            List<MeshPoint> points = _meshPoints.ToList();
            MeshPoint secondPoint = points[1];
            MeshPoint firstPoint = points[0];
            var firstDirection = (secondPoint.FlatPoint - firstPoint.FlatPoint).Normalize();
            var meshPoint = points.Where((x, index) => index > 1)
                .Select(s => (point: s, angle: (s.FlatPoint - firstPoint.FlatPoint).Normalize().AngleTo(firstDirection)))
                .OrderBy(s => Math.Abs(s.angle - 1.5)).FirstOrDefault().point;
            if (meshPoint == null) return new List<MeshPoint>();

            return new List<MeshPoint> {firstPoint, secondPoint, meshPoint};
        }

        /// <summary>
        /// Stored points do not count here; the mesh is empty while it has no triangles.
        /// </summary>
        private bool IsEmpty()
        {
            return _meshTriangles.Any() == false;
        }

        /// <summary>
        /// Repeats flip checks until no new triangles come back. Triangles already replaced are
        /// skipped without using up the budget. The budget is 10 × the initial count and is
        /// decremented only for live triangles, so 3 triangles allow 31 live checks. This bounds
        /// the loop when CheckForConvex keeps requeueing a triangle that cannot be flipped.
        /// </summary>
        public void ReshapeNonConvexTriangles(IList<MeshTriangle> meshTriangles)
        {
            Queue<MeshTriangle> queue = new Queue<MeshTriangle>(meshTriangles);
            var counter = 10 * queue.Count;
            while (queue.Any())
            {
                var triangle = queue.Dequeue();
                var id = triangle.Id;

                if (_meshTriangles.Contains(triangle))
                {
                    foreach (var newTriangle in CheckForConvex(triangle))
                    {
                        queue.Enqueue(newTriangle);
                    }

                    if (counter-- == 0) break;
                }
            }
        }

        /// <summary>
        /// Finds the first neighbour whose circle test fails. When the two triangles do not form a
        /// convex pair, the triangle itself is requeued in case later flips change its neighbours.
        /// Otherwise both are replaced by the flipped pair, which is returned for checking.
        /// </summary>
        private IList<MeshTriangle> CheckForConvex(MeshTriangle meshTriangle)
        {
            var nextTriangle = meshTriangle.GetConnectedTriangles().FirstOrDefault(x =>
                IsAnyPointInsideCircle(meshTriangle, x));
            if (nextTriangle == null) return new List<MeshTriangle>();

            if (meshTriangle.AreConvex(nextTriangle) == false) return new List<MeshTriangle>(){meshTriangle};

            var newTriangles = meshTriangle.Flip(nextTriangle, this);
            RemoveTriangles(new List<MeshTriangle>() {meshTriangle, nextTriangle});
            AddTrianglesToStructure(newTriangles);

            return newTriangles;
        }

        /// <summary>
        /// Neighbours without a common border never trigger a flip. Otherwise each triangle's
        /// vertex opposite the shared border is tested against the other triangle's circle, and
        /// either test succeeding is enough.
        /// </summary>
        private bool IsAnyPointInsideCircle(MeshTriangle firstMeshTriangle, MeshTriangle secondMeshTriangle)
        {
            MeshBorder border = firstMeshTriangle.GetCommonBorder(secondMeshTriangle);
            if (border == null) return false;

            MeshPoint firstPoint = firstMeshTriangle.GetOppositePoint(border);
            MeshPoint secondPoint = secondMeshTriangle.GetOppositePoint(border);
            if (firstMeshTriangle.IsInsideCircle(secondPoint) == false)
                return secondMeshTriangle.IsInsideCircle(firstPoint);

            return true;
        }
    }
}
