/*
 * Finds where the edges of triangle meshes cross, in plan, the border of a host element's top
 * faces, and which mesh edges lie between those crossings. DefineSplitLinesToInsert drives the
 * path: it reads the border curves and flattens them into an R-tree, then builds a vertical loft
 * face through each mesh edge. It intersects those faces with the border to get crossing points,
 * splits the crossing mesh edges there and keeps the pieces whose midpoints fall inside. Endpoints
 * of those pieces that lie off the border then pick out whole mesh edges with both ends among
 * them. The length threshold 1/304.8 is one millimetre expressed in Revit's internal feet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ShapeByTopography
{
    public partial class BorderBySplitLineFixer
    {
        /// <summary>
        /// Assigned by SetDocument at the start of DefineSplitLinesToInsert; the element lookup
        /// there relies on that order.
        /// </summary>
        private Document currentDocument;

        public BorderBySplitLineFixer()
        {
            
        }

        /// <summary>
        /// Item1 holds pieces of mesh edges cut at border crossings and kept where their midpoint
        /// is inside; Item2 holds uncut mesh edges whose two ends both match an off-border endpoint
        /// of those pieces.
        /// </summary>
        public (IList<Line>,IList<Line>) DefineSplitLinesToInsert(Document document, ElementId elementId, IList<Mesh> meshes)
        {
            SetDocument(document);
            var element = currentDocument.GetElement(elementId);
            var curvesEdgesSketch = GetTopFaceBorderCurves(element);
            // With no border curves there is nothing to cross, and GetElevationRange would call
            // Min and Max on an empty list, so two empty lists are returned early.
            if ((!curvesEdgesSketch.Any()))
            {
                return((new List<Line>(), new List<Line>()));
            }
            // Border curves are flattened to Z = 0 and broken into straight pieces so that the
            // tree and distance tests work in plan; null pieces are filtered out.
            var sketchLines = (from curve in curvesEdgesSketch select TessellateToFlatLines(curve)).SelectMany(lines => lines).Where(line => line != null).ToList();
            var curvesEdgesSketchRtree = new RtreeManager().CreateRTreeFromCurves(sketchLines.Cast<Curve>().ToList(), 0.001);
            var meshLines = GetMeshEdgeLines(meshes);
            var elevationRange = GetElevationRange(curvesEdgesSketch);
            // Each mesh edge becomes a vertical face spanning the whole border height, so
            // intersecting it with the 3D border curves finds crossings whatever the edge's own
            // elevation.
            var faces = CreateLoftFaces(meshLines, elevationRange.lowest, elevationRange.highest);
            var meshEdgesInSketch = GetFaceCurveIntersections(faces, curvesEdgesSketch);
            var curvesEdgesFaces = SplitLinesAtPoints(meshLines, (List<XYZ>)meshEdgesInSketch, curvesEdgesSketchRtree);
            // Endpoints lying on the border are the crossing points themselves; the rest are mesh
            // vertices on the inner side of the kept pieces.
            var projectionsMeshFaceEdgesToSketches2 = GetEndpointsAwayFromCurves(curvesEdgesFaces, curvesEdgesSketchRtree);
            var splitLinesToInsert = SelectLinesWithMatchedEndpoints(meshLines, projectionsMeshFaceEdgesToSketches2);
            return((curvesEdgesFaces, splitLinesToInsert));
        }

        private IList<Line> SelectLinesWithMatchedEndpoints(IList<Line> curvesEdgesMesh, IList<XYZ> curvesEdgesSketch)
        {
            var rTree = new RtreeManager().CreateRTreeFromPoints(curvesEdgesSketch, 0.001);
            return curvesEdgesMesh.Where(line => HasBothEndpointsInTree(line, rTree)).ToList();
        }

        private bool HasBothEndpointsInTree(Line line, RTree.RTree<XYZ> pointTree)
        {
            // Both endpoints must match; one matching end is not enough.
            var allMatched = (from endPoint in new List<XYZ>() { line.GetEndPoint(0), line.GetEndPoint(1)} let matched = IsPointInTree(endPoint, pointTree) select matched).All(matched => matched);
            return allMatched;
        }

        private bool IsPointInTree(XYZ point, RTree.RTree<XYZ> pointTree)
        {
            // The 0.001 box only narrows the candidates; a candidate counts as a match only within
            // 0.0001.
            var rectangle = new RtreeManager().GetRectangleFromPoints(new List<XYZ> { point}, 0.001);
            var candidates = pointTree.Intersects(rectangle);
            var found = candidates.Any(candidate => candidate.DistanceTo(point) < 0.0001);
            return found;
        }

        private IList<XYZ> GetEndpointsAwayFromCurves(IList<Line> lines, RTree.RTree<Curve> curveTree)
        {
            var endPoints = lines.SelectMany(line => new List<XYZ>() { line.GetEndPoint(0), line.GetEndPoint(1) }).ToList();
            var pointsNearCurves = GetPointsNearCurves(endPoints, curveTree);
            // The near points are the same instances taken from endPoints, so Except removes them
            // even under reference equality.
            var result = endPoints.Except((IEnumerable<XYZ>)pointsNearCurves).ToList();
            return result;
        }

        private object GetPointsNearCurves(List<XYZ> points, RTree.RTree<Curve> curveTree)
        {
            return (from point in points where IsPointNearCurves(point, curveTree) select point).ToList();
        }

        private bool IsPointNearCurves(XYZ point, RTree.RTree<Curve> curveTree)
        {
            var flatPoint = ProjectToXY(point);
            var rectangle = new RtreeManager().GetRectangleFromPoints(new List<XYZ> { flatPoint }, 0.001);
            // A point counts as on the border when its plan projection lies within 1.5 mm
            // (1.5/304.8 ft) of a candidate border piece.
            var mTExists = curveTree.Intersects(rectangle).Any(curve => curve.Project(flatPoint).XYZPoint.DistanceTo(flatPoint) < 1.5 / 304.8);
            return mTExists;
        }

        private IList<Line> SplitLinesAtPoints(IList<Line> lines, List<XYZ> points, RTree.RTree<Curve> curveTree)
        {
            var flatPoints = (from point in points select ProjectToXY(point)).ToList();
            var rtreeManager4 = new RtreeManager(); 
            var rTree2 = rtreeManager4.CreateRTreeFromPoints(flatPoints, 0.001);
            var validator = new IsPointInsideDefiner();
            var list4 = new List<Line>();
            foreach (var meshLine in lines)
            {
                if (meshLine is null)
                {
                    continue;
                }
                // The edge is dropped to Z = 0 to compare it with the flat crossing points; an
                // edge under 1 mm long in plan, such as a vertical one, yields null and is
                // skipped.
                var sketchLine = MoveLineToElevation(meshLine, 0);
                if (sketchLine is null)
                {
                    continue;
                }
                var rectangle2 = rtreeManager4.GetRectangle(sketchLine, 0.001);
                // Only crossing points lying on the flat edge (within 0.00001) are used, as
                // parameters sorted ascending so that the cut positions run from start to end.
                var parameters = (from point in rTree2.Intersects(rectangle2) where sketchLine.Project(point).XYZPoint.DistanceTo(point) < 0.00001 select point).Select(point => sketchLine.Project(point).Parameter).ToList().OrderBy(k => k);
                var list2 = parameters.ToList();
                // An edge with no crossing is not added here at all, not even whole.
                if (!CollectionHelper.HasItems(list2))
                {
                    continue;
                }
                // Flat parameters are scaled to the sloped edge by the ratio of lengths, which
                // holds because both are straight; e.g. a flat length of 5 and a mesh length of 13
                // turn flat parameter 2.5 into 6.5, the 3D midpoint.
                var currentSketchLine = list2.Select(parameter => parameter*meshLine.Length / sketchLine.Length).ToList();
                // The edge's own end parameters bracket the cuts, so [6.5] becomes [start, 6.5,
                // end] and yields two pieces.
                currentSketchLine.Insert(0, meshLine.GetEndParameter(0));
                currentSketchLine.Add(meshLine.GetEndParameter(1));
                var list3 = SplitLineAtParameters(meshLine, currentSketchLine);
                // Each piece is tested by its plan midpoint against the border tree; the value 11
                // is passed on unchanged.
                var line = list3.Where(segment => validator.IsPointInsideBoundaries(ProjectToXY((segment.GetEndPoint(0) + segment.GetEndPoint(1))*0.5), curveTree, 11)).ToList();
                list4.AddRange(line);
            }
            return list4;
        }

        private IList<Line> SplitLineAtParameters(Line sourceLine, List<double> parameters)
        {
            var list = (from k in parameters select sourceLine.Evaluate(k, false)).ToList();
            var list2 = new List<Line>();
            // Consecutive parameter pairs form the pieces, so n parameters give at most n − 1
            // lines.
            for (var index = 0; index <= list.Count - 2; index++)
            {
                var line = list[index];
                var line2 = list[index + 1];
                // Pairs closer than 1 mm are skipped, e.g. a crossing that lands on an edge's own
                // endpoint, which would otherwise give a zero-length line that Line.CreateBound
                // cannot build.
                if (line.DistanceTo(line2) < 1.0 / 304.8)
                {
                    continue;
                }
                list2.Add(Line.CreateBound(line, line2));
            }
            return list2;
        }

        private IList<Line> TessellateToFlatLines(Curve curve)
        {
            // Tessellation points are flattened first, so steep curve parts can collapse into
            // pairs under 1 mm, which are skipped.
            var list = (from point in curve.Tessellate() select ProjectToXY(point)).ToList();
            var list2 = new List<Line>();
            var reference = list;
            for (var index = 0; index <= reference.Count - 2; index++)
            {
                var line = reference[index];
                var nextIndex = index + 1;
                var line2 = reference[nextIndex];
                if (line.DistanceTo(line2) < 1.0 / 304.8)
                {
                    continue;
                }
                list2.Add(Line.CreateBound(line, line2));
            }
            return list2;
        }

        private XYZ ProjectToXY(XYZ point)
        {
            return new XYZ(point.X, point.Y, 0.0);
        }

        private IList<XYZ> GetFaceCurveIntersections(IList<Face> faces, IList<Curve> curves)
        {
            var rtreeManager = new RtreeManager();
            RTree.RTree<Curve> rTree = rtreeManager.CreateRTreeFromCurves(curves, 0.001);
            // Points from every face are merged before InitialiseAndDistinct, with a 0.001
            // tolerance, is applied once to the combined list.
            var list = (from face in faces from point in GetFaceIntersectionPoints(face, rTree) select point).ToList();
            var reference2 = new RtreeXYZComparer();
            return reference2.InitialiseAndDistinct(list, 0.001, true);
        }

        private IList<XYZ> GetFaceIntersectionPoints(Face face, RTree.RTree<Curve> curveTree)
        {
            // The box around the face's triangulated vertices selects only the border curves near
            // it before the costlier exact intersection.
            var rectangle = new RtreeManager().GetRectangleFromPoints(face.Triangulate().Vertices, 0.001);
            var source = (from curve in curveTree.Intersects(rectangle) from point in IntersectFaceWithCurve(face, curve) select point).ToList();
            var list = (from point in source where point is not null select point).ToList();
            return list;
        }

        private IList<XYZ> IntersectFaceWithCurve(Face face, Curve curve)
        {
            var result = face.Intersect(curve, out var intersectionResultArray);
            // Results other than Overlap give no points, so non-crossing pairs add nothing.
            if (!result.Equals(SetComparisonResult.Overlap))
            {
                return new List<XYZ>();
            }
            var list = (from IntersectionResult intersection in intersectionResultArray select intersection.XYZPoint).ToList();
            return list;
        }

        private IList<Face> CreateLoftFaces(IList<Line> lines, int lowestElevation, int highestElevation)
        {
            var faces = from line in lines select CreateLoftFace(line, lowestElevation, highestElevation);
            var list = faces.Where(face => face is not null).ToList();
            return list;
        }

        /// <summary>
        /// Lofting between the same edge at two heights gives a single ruled face; null means the
        /// edge was too short in plan or the loft threw.
        /// </summary>
        private Face? CreateLoftFace(Line line, int lowestElevation, int highestElevation)
        {
            var sketch = MoveLineToElevation(line, lowestElevation);
            if (sketch is null)
            {
                return null;
            }
            var mov = MoveLineToElevation(line, highestElevation);
            var curveLoop = CurveLoop.Create(new List<Curve> { sketch });
            var curveLoop2 = CurveLoop.Create(new List<Curve> { mov });
            var list = new List<CurveLoop> { curveLoop, curveLoop2 };
            Face face;
            try
            {
                // The first face of the lofted solid is taken as the side face through the edge.
                face = GeometryCreationUtilities.CreateLoftGeometry(list, new SolidOptions(ElementId.InvalidElementId, ElementId.InvalidElementId)).Faces[0];
            }
            catch (Exception)
            {
                face = null;
            }
            return face;
        }

        /// <summary>
        /// Elevation is an int, so Z is always a whole number of feet; only X and Y of the input
        /// are kept.
        /// </summary>
        private Line? MoveLineToElevation(Line line, int elevation)
        {
            var endPoint = line.GetEndPoint(0);
            var endPoint2 = line.GetEndPoint(1);
            var movedStart = new XYZ(endPoint.X, endPoint.Y, elevation);
            var movedEnd = new XYZ(endPoint2.X, endPoint2.Y, elevation);
            if (movedStart.DistanceTo(movedEnd) < 1.0 / 304.8)
            {
                return null;
            }
            var line2 = Line.CreateBound(movedStart, movedEnd);
            return line2;
        }

        private (int lowest, int highest) GetElevationRange(IList<Curve> curves)
        {
            var list = curves.SelectMany(curve => curve.Tessellate()).ToList();
            // A margin of one foot is added before rounding, e.g. Z from 10.3 to 12.6 gives 9.3
            // and 13.6, rounded to 9 and 14; rounding still leaves at least half a foot of margin.
            var value = list.Min(point => point.Z) - 1.0;
            var value2 = list.Max(point => point.Z) + 1.0;
            return ((int)Math.Round(value), (int)Math.Round(value2));
        }


        private IList<Line> GetMeshEdgeLines(IList<Mesh> meshes)
        {
            return (from mesh in meshes from line in GetMeshLines(mesh) select line)
                .ToList();
        }

        private IList<Line> GetMeshLines(Mesh mesh)
        {
            // Every triangle contributes its three edges as vertex-index pairs.
            var edges = from i in Enumerable.Range(0, mesh.NumTriangles) select mesh.get_Triangle(i) into triangle let triangleEdges = GetTriangleEdges(triangle) from edge in triangleEdges select edge;
            // Distinct through EdgeKey merges an edge shared by two triangles into one entry,
            // whichever order its indices come in; null results are dropped.
            var list2 = edges.Distinct().Select(edge => edge.ix(mesh.Vertices)).Where(line => line is not null).ToList();
            return list2;
        }

        private IList<EdgeKey> GetTriangleEdges(MeshTriangle triangle)
        {
            var num = (int)triangle.get_Index(0);
            var num2 = (int)triangle.get_Index(1);
            var num3 = (int)triangle.get_Index(2);
            return new List<EdgeKey>
            {
                new EdgeKey(num, num2),
                new EdgeKey(num, num3),
                new EdgeKey(num2, num3)
            };
        }

        private IList<Curve> GetTopFaceBorderCurves(Element element)
        {
            // Elements that are not HostObject have no top faces here and return an empty list.
            if (element is not HostObject hostObject)
            {
                return new List<Curve>();
            }
            // Edges from all top faces are grouped by their own equality and only groups of one
            // are kept, so an edge that compares equal on two top faces is left out.
            var list = (from edge in (from face in HostObjectUtils.GetTopFaces(hostObject).Select(hostObject.GetGeometryObjectFromReference).OfType<Face>()
                    select GetFaceEdges(face)).SelectMany(faceEdges => faceEdges)
                group edge by edge)
                .Where(group => group.Count() == 1).Select(group => group.Key.AsCurve())
                .ToList();
            return list;
        }

        private IList<Edge> GetFaceEdges(Face face)
        {
            // Edges from every loop, inner loops included, are collected into one flat list.
            var list = from EdgeArray edgeLoop in face.EdgeLoops select edgeLoop.Cast<Edge>().ToList();
            var list2 = from loopEdges in list from edge in loopEdges select edge;
            return list2.ToList();
        }

        private void SetDocument(Document document)
        {
            currentDocument = document;
        }

        private sealed partial class EdgeKey
        {
            private readonly int firstIndex;
            private readonly int secondIndex;

            public EdgeKey(int firstIndex, int secondIndex)
            {
                this.firstIndex = firstIndex;
                this.secondIndex = secondIndex;
            }

            public override int GetHashCode()
            {
                // The sum is the same for (3, 7) and (7, 3), matching Equals, which ignores order.
                return firstIndex + secondIndex;
            }

            public override bool Equals(object? obj)
            {
                if (obj is not EdgeKey other)
                {
                    return false;
                }
                // Two keys are equal when they hold the same pair of indices in either order.
                return (firstIndex == other.firstIndex && secondIndex == other.secondIndex) || (firstIndex == other.secondIndex && secondIndex == other.firstIndex);
            }
        }
    }
}
