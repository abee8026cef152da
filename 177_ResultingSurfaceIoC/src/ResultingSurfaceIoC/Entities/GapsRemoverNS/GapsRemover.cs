/*
 * Rebuilds a Revit topography surface so that its boundary points, when they sit within a
 * tolerance of a triangle edge without being that triangle's vertex, become vertices of the mesh.
 * Fix reads the mesh triangles and indexes their bounding boxes in an R-tree. For each boundary
 * point it then finds the nearby triangles whose qualifying edge lies close enough. Each such
 * triangle is split at the point's projection onto that edge. Vertices near a boundary point are
 * then snapped to it. The merged vertex list and facets are written to a new surface in the same
 * document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using ResultingSurfaceIoC.Entities.TriangleCreators;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using Rectangle = RTree.Rectangle;

namespace ResultingSurfaceIoC.Entities.GapsRemoverNS
{
    public class GapsRemover
    {
        /// <summary>
        /// Supplies both the merged vertex list and the nearest-vertex lookups that Create uses to
        /// build facets.
        /// </summary>
        private readonly ISpatialPointQuery _spatialPointQuery;
        /// <summary>
        /// Set by Fix on every call; Create reads it, so Create only works after Fix has assigned
        /// it.
        /// </summary>
        Document doc;
        /// <summary>
        /// Used as given when the internal constructor is called; the public constructor replaces
        /// it.
        /// </summary>
        double _tolerance = 0.016404199475065617;

        internal GapsRemover(ISpatialPointQuery x)
        {
            _spatialPointQuery = x;
        }

        /// <summary>
        /// A remover that closes the gaps of up to the tolerance between the surface's boundary points and the triangle
        /// edges beside them.
        /// </summary>
        public GapsRemover(double tolerance) : this(new PointProximityIndex())
        {
            _tolerance = tolerance;
        }

        /// <summary>
        /// A new surface, in the surface's document, of its triangles split at the boundary points that lie near their
        /// edges and joined to them.
        /// </summary>
        public TopographySurface Fix(TopographySurface topSurf)
        {
            // Must come first, because Create, at the end of this chain, uses the document to
            // create the new surface.
            doc = topSurf.Document;
            IList<ITriangle> triangles = GetTriangles(topSurf);
            return Create(PathTriangles(triangles, CreateMapping(CreateIndex(triangles), topSurf)));
        }

        private IList<ITriangle> GetTriangles(TopographySurface topSurf)
        {
            Mesh mesh = new GeometryHelpers().GetTopographyMesh(topSurf);

            // Each mesh triangle becomes a SurfaceTriangle of its three vertices; a triangle is
            // kept only if it exposes at least one point.
            return Enumerable.Range(0, mesh.NumTriangles)
                .Select(x => mesh.get_Triangle(x))
                .Select(x => new SurfaceTriangle(Enumerable.Range(0, 3).Select(i => x.get_Vertex(i).ToEnvPoint()).ToList()))
                .Where(x => x.Points.Any())
                .Cast<ITriangle>()
                .ToList();
        }

        private RTree<ITriangle> CreateIndex(IList<ITriangle> triangles)
        {
            var index = new RTree<ITriangle>();

            foreach (var item in triangles)
            {
                // Each triangle is stored under its own bounding rectangle, so a box query returns
                // candidates that then need the exact edge tests.
                RTree.Rectangle rectangle = item.Rectangle;
                index.Add(rectangle, item);
            }

            return index;
        }

        private Dictionary<ITriangle, IList<EnvPoint>> CreateMapping(RTree<ITriangle> triangleTree, TopographySurface topSurf)
        {
            var map = new Dictionary<ITriangle, IList<EnvPoint>>();

            var tsBorderPoints = topSurf.GetBoundaryPoints().Select(x=> x.ToEnvPoint()).ToList();
            // The boundary points also go in their own tree, so a triangle edge can be checked for
            // having both ends on the boundary.
            RTree<EnvPoint> pointTree = CreateTree(tsBorderPoints);
           
            foreach (var point in tsBorderPoints)
            {
                // A box of plus or minus the tolerance on every axis around the point. For
                // example, a point at (10, 5, 2) with tolerance 0.5 gives x 9.5–10.5, y 4.5–5.5
                // and z 1.5–2.5.
                Rectangle rectangle = GetRectangle(point, _tolerance);

                var triangles = triangleTree.Intersects(rectangle).ToList();

                // The whole candidate list is passed on, so the crossing test can look at the
                // other triangles near the same point.
                foreach (var triangle in triangles.ToList().Where(x => IsGlovable(x, point, pointTree, triangles)))
                {
                    // One triangle may collect several boundary points; each one is added to its
                    // list.
                    if (!map.ContainsKey(triangle))
                    {
                        map.Add(triangle, new List<EnvPoint>());
                    }
                    map[triangle].Add(point);
                }
            }

            return map;
        }

        private bool IsGlovable(ITriangle triangle, EnvPoint point, RTree<EnvPoint> pointTree, List<ITriangle> triangles)
        {
            // A point already on one of this triangle's vertices needs no split here.
            if(triangle.Points.Any(z => z.DistanceTo(point) < 0.0001))
            {
                return false;
            }

            // An edge qualifies only if three things hold. The point projects onto the edge's
            // interior within the tolerance. Both of the edge's ends are boundary points. The
            // short link from the point to the edge crosses no other candidate triangle.
            return triangle.Borders.Any(x => IsGlovable(x, point) && IsGlovable(x, pointTree) && IsGlovable(x, point, triangles, triangle));
        }

        private bool IsGlovable(IRevitLine line, EnvPoint point, IList<ITriangle> triangles, ITriangle triangle)
        {
            var projection = line.Project(point).Item1;

            // A point lying on the line already needs no link, so the crossing test is skipped.
            if(projection.DistanceTo(point) < 0.0001)
            {
                return true;
            }

            // Both ends are dropped to zero elevation, so the crossing test is done in plan.
            var firstPoint = new GeometryHelpers().EnvPointWithElevation(point, 0d);
            var lastPoint = new GeometryHelpers().EnvPointWithElevation(projection, 0d);
            var endPoint = GetEndPoint(firstPoint, lastPoint);

            var newLine = DependencyContainer.GetLineFactory().CreateLine(firstPoint, endPoint);

            // The small margin keeps an intersection exactly at the projection inside the range
            // that counts.
            var maxParameter = GetParameter(newLine, lastPoint) + 0.0001;

            // Candidates are reduced to the other triangles whose fromRevit result is not null.
            var t = triangles.Except(new List<ITriangle>() { triangle }).Select(x=> x.fromRevit())
                .Where(x=> x != null)
                .ToList();

            var lineStart = newLine.GetEndPoint(0);

            // The link is accepted only when no other triangle's edge cuts it between its start
            // and the projection.
            return !t.Any(x => IsGlovable(x, newLine, lineStart, maxParameter));
        }

        private double GetParameter(IRevitLine line, EnvPoint point)
        {
            return line.Project(point).Item2;
        }

        private EnvPoint GetEndPoint(EnvPoint firstPoint, EnvPoint lastPoint)
        {
            // A link longer than 1.05 × MinLineLength is used as it is. A shorter one is stretched
            // in the same direction to exactly that length.
            if(firstPoint.DistanceTo(lastPoint) > 1.05*GlobalTolerance.MinLineLength)
            {
                return lastPoint;
            }

            var direction =  (lastPoint - firstPoint).Normalize();

            return firstPoint + direction * GlobalTolerance.MinLineLength* 1.05;
        }

        private bool IsGlovable(ITriangle triangle, IRevitLine newLine, EnvPoint projection, double maxParameter)
        {
            foreach (var segment in triangle.Borders)
            {
                var intersection = segment.Intersect(newLine);

                // An intersection counts only if it is away from the link's start and at or before
                // the projection's parameter.
                if (intersection != null && !(projection.DistanceTo(intersection) < 0.00001) && (newLine.Project(intersection).Item2 <= maxParameter))
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsGlovable(IRevitLine line, EnvPoint edge)
        {
            var projection = line.Project(edge).Item1;

            // The projection must be within the tolerance, and more than MinLineLength from both
            // ends of the edge. So a projection that falls almost onto a corner is rejected.
            if (projection.DistanceTo(edge) > _tolerance)
            {
                return false;
            }

            return Enumerable.Range(0, 2).Select(line.GetEndPoint).All(x=> x.DistanceTo(projection) > GlobalTolerance.MinLineLength);
        }

        private bool IsGlovable(IRevitLine line, RTree<EnvPoint> tree)
        {
            // Each end is checked against a ±0.0001 box in the boundary-point tree.
            return Enumerable.Range(0, 2)
                .Select(line.GetEndPoint)
                .ToList()
                .All(x => tree.Intersects(GetRectangle(x, 0.0001)).Any());
        }

        private IList<ITriangle> PathTriangles(IList<ITriangle> triangles, Dictionary<ITriangle, IList<EnvPoint>> map)
        {
            var result = new List<ITriangle>();

            foreach (ITriangle triangle in triangles)
            {
                // Triangles keep their input order. A mapped triangle is replaced by the pieces
                // from ReshapeByPoints, each of which is then snapped to the boundary points.
                if (map.ContainsKey(triangle))
                {
                    var points = map[triangle];

                    var mutatedPoints = GetMutatedPoints(triangle, points);

                    var mutatedTriangles = triangle.ReshapeByPoints(mutatedPoints);

                    var pathTriangles = PathTriangles(mutatedTriangles, points);

                    result.AddRange(pathTriangles);
                }
                else
                {
                    result.Add(triangle);
                }
            }

            return result;
        }

        private IList<ITriangle> PathTriangles(IList<ITriangle> triangles, IList<EnvPoint> points)
        {
            return triangles.Select(x => Patch(x, points)).ToList();
        }
        private ITriangle Patch(ITriangle triangle, IList<EnvPoint> points)
        {
            // These are the points within the tolerance of any vertex of this piece.
            List<EnvPoint> congruousPoints = points.Where(x => triangle.Points.Any(z => z.DistanceTo(x) < _tolerance)).ToList();

            if (!congruousPoints.Any())
            {
                return triangle;
            }

            var result = triangle;

            foreach (var point in congruousPoints)
            {
                // The points are applied in list order, each one replacing the vertex nearest to
                // it.
                result = result.SubstituteNearestPoint(point);
            }

            return result;
        }

        private IList<EnvPoint> GetMutatedPoints(ITriangle t, IList<EnvPoint> points)
        {
            return points.Select(x => GetMutatedPoint(t, x)).Where(x=>x!= null).ToList();
        }

        private EnvPoint GetMutatedPoint(ITriangle t, EnvPoint point)
        {
            // From the edges that pass the interior-and-tolerance test, the one whose projection
            // is closest to the point is chosen. The point's projection onto that edge is
            // returned, or null when no edge passes.
            return t
                .Borders
                .Where(x => IsGlovable(x, point))
                .OrderBy(x =>
                {
                    var projection = x.Project(point).Item1;

                    return projection.DistanceTo(point); 
                })
                .FirstOrDefault()?.Project(point).Item1;
        }

        private void RenderLine(Line line)
        {
            new GeometryHelpers().CreateDirectShape(doc, new List<GeometryObject>() { line});
        }

        private void RenderPoint(XYZ point)
        {
            Autodesk.Revit.DB.Point p = Autodesk.Revit.DB.Point.Create(point);
            new GeometryHelpers().CreateDirectShape(doc, new List<GeometryObject>() { p });
        }

        private Rectangle GetRectangle(EnvPoint p, double delta)
        {
            // The bounds are cast to float for the RTree library, so very small deltas on large
            // coordinates lose precision.
            return new Rectangle((float)(p.X - delta),
                                 (float)(p.Y - delta),
                                 (float)(p.X + delta),
                                 (float)(p.Y + delta),
                                 (float)(p.Z - delta),
                                 (float)(p.Z + delta));
        }

        private TopographySurface Create(IList<ITriangle> triangles)
        {
            var newTriangles = new List<ITriangle>();
            var facets = new List<PolymeshFacet>();

            // All vertices of all triangles are merged using MinLineLength; the resulting list
            // gives the vertex positions of the new surface.
            var points = _spatialPointQuery.FindPointsWithin(triangles.SelectMany(x=> x.Points)
                .ToList(), GlobalTolerance.MinLineLength, true);

            foreach (var t in triangles)
            {
                // Each vertex becomes the index of its nearest merged point, and duplicate indexes
                // are removed.
                var indexes = t.Points.Select(x=> _spatialPointQuery.FindNearestPoint(x, GlobalTolerance.MinLineLength)).Select(x => points.IndexOf(x)).Distinct().ToList();

                // A triangle whose vertices resolve to fewer than three distinct points is left
                // out of the facets.
                if (indexes.Count == 3)
                {
                    facets.Add(new PolymeshFacet(indexes[0], indexes[1], indexes[2]));
                    newTriangles.Add(new SurfaceTriangle(indexes.Select(x=>points[x]).ToList()));
                }

            }

            // The facet indexes refer to this same points list, so the order of the points must
            // not change between these steps.
            return TopographySurface.Create(doc, points.Select(x=> x.ToXYZ()).ToList(), facets);
        }

        private RTree<EnvPoint> CreateTree(IList<EnvPoint> points)
        {
            var tree = new RTree<EnvPoint>();
            foreach (var point in points)
            {
                // The same ±0.0001 box size as the lookup in the edge-end check, so a boundary
                // point is found at its own position.
                Rectangle rectangle = GetRectangle(point, 0.0001);
                tree.Add(rectangle, point);
            }

            return tree;
        }
    }
}
