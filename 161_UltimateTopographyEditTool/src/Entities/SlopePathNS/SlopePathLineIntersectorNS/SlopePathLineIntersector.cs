/*
 * Finds where a curve crosses the edges of a topography surface's triangle mesh when both are
 * viewed in plan, and returns the crossings as sorted normalized parameters along the curve.
 * GetIntersectionPoints checks the surface, flattens the input curve to Z = 0, collects the
 * triangle edges and flattens them too. It then filters those edges through an R-tree of bounding
 * rectangles before running exact intersection tests. The surface is held in a field so the mesh
 * helpers can reach it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;

namespace UltimateTopographyEditTool.Entities.SlopePathNS.SlopePathLineIntersectorNS
{
    internal class SlopePathLineIntersector : ISlopePathLineIntersector
    {
        private readonly IRTreeXYZComparer _comparer;
        private readonly IRectangleCreator _rectangleCreator;
        /// <summary>
        /// Assigned by GetIntersectionPoints and must be set before GetTopoMesh reads it.
        /// </summary>
        private TopographySurface? _topo;

        public SlopePathLineIntersector(IRTreeXYZComparer comparer, IRectangleCreator rectangleCreator)
        {
            _comparer = comparer;
            _rectangleCreator = rectangleCreator;
        }

        public IList<double> GetIntersectionPoints(TopographySurface topo, Curve curve)
        {
            // A single -1 marks failure; valid results are normalized parameters in [0, 1], so it
            // cannot be confused with a real crossing.
            if (!IsValid(topo))
                return new List<double> { -1 };

            _topo = topo;

            var flatMainCurve = FlatLine(curve);
            if (flatMainCurve is null)
                return new List<double> { -1 };

            var topoLines = GetTopoLines();
            var flatLines = FlatLines(topoLines);

            return GetIntersectionParameters(flatMainCurve, flatLines);
        }

        private bool IsValid(TopographySurface? topo) => topo is not null && topo.IsValidObject && !topo.Id.Equals(ElementId.InvalidElementId);

        private IList<Curve> FlatLines(IList<Curve> topoLines)
        {
            // Edges that collapse to fewer than two distinct points come back null from FlatLine
            // and are dropped here.
            return topoLines.Select(FlatLine).Where(x => x != null).ToList();
        }

        private Curve FlatLine(Curve curve)
        {
            var tessellatedPoints = curve.Tessellate().ToList();
            // Tessellated points are deduplicated by the comparer, so the spline is built only
            // from distinct points.
            var distinctPoints = _comparer.InitialiseAndDistinct(tessellatedPoints);

            if (distinctPoints.Count < 2)
                return null;

            var points = distinctPoints.Select(FlatPoint).ToList();

            // Every curve, straight lines included, is rebuilt as a non-periodic Hermite spline,
            // so returned parameters refer to this flattened spline, not the caller's curve.
            return HermiteSpline.Create(points, false);
        }

        private XYZ FlatPoint(XYZ point)
        {
            // Dropping Z turns the intersection into a plan-view test.
            return new XYZ(point.X, point.Y, 0);
        }

        private IList<Curve> GetTopoLines()
        {
            var mesh = GetTopoMesh();

            // Each triangle contributes its own three edges, so an edge shared by two triangles is
            // listed twice and its crossing can appear twice in the result.
            return Enumerable.Range(0, mesh.NumTriangles)
                      .Select(mesh.get_Triangle)
                      .SelectMany(GetLinesFromTriangle)
                      .ToList();
        }

        private IEnumerable<Curve> GetLinesFromTriangle(MeshTriangle triangle)
        {
            if (triangle == null)
                return new List<Curve>();

            var points = Enumerable.Range(0, 3)
                                   .Select(triangle.get_Vertex)
                                   .ToList();

            var lines = points.Select((s, index) =>
            {
                try
                {
                    // The index wraps to close the triangle: edges run 0→1, 1→2 and 2→0; edges too
                    // short for CreateBound throw and become null.
                    return Line.CreateBound(s, points[index == points.Count - 1 ? 0 : index + 1]);
                }
                catch
                {
                    return null;
                }
            }).Where(x => x != null);

            return lines.ToList();
        }

        private Mesh GetTopoMesh()
        {
            var geom = _topo.get_Geometry(new Options());

            // Yields null when the surface geometry holds no Mesh.
            return geom.FirstOrDefault(x => x is Mesh) as Mesh;
        }

        private IList<double> GetIntersectionParameters(Curve mainCurve, IList<Curve> curves)
        {
            double resultParameter = default;
            double mainParameter = default;

            RTree.RTree<Curve> Tree = new RTree.RTree<Curve>();

            foreach (var curve in curves)
            {
                RTree.Rectangle Bound = _rectangleCreator.GetRectangle(curve);
                Tree.Add(Bound, curve);
            }

            RTree.Rectangle mainBound = _rectangleCreator.GetRectangle(mainCurve);

            // The bounding rectangles give a cheap preselection; Union removes edges found by both
            // queries.
            var acceptedTopoLines = Tree.Intersects(mainBound).Union(Tree.Contains(mainBound)).ToList();

            List<double> lst = new();

            foreach (var curve in acceptedTopoLines)
            {
                var result = mainCurve.Intersect(curve, out var arr);

                // Only an Overlap result carries intersection points; other results are skipped.
                if (!result.Equals(SetComparisonResult.Overlap))
                    continue;

                if (arr is null)
                    continue;

                for (int i = 0; i < arr.Size; i++)
                {
                    var p = arr[i].XYZPoint;

                    resultParameter = mainCurve.Project(p).Parameter;
                    // The projected raw parameter is normalized, so a crossing at the curve's
                    // midpoint yields 0.5.
                    mainParameter = mainCurve.ComputeNormalizedParameter(resultParameter);

                    lst.Add(mainParameter);
                }
            }

            // Ascending order lists crossings from the curve's start to its end.
            return lst.OrderBy(x => x).ToList();
        }
    }
}
