/*
 * Turns a floor or topography surface into stepped terraces. BuildTerraces meshes the element,
 * finds its height range, merges all meshes into one g3 mesh, then walks from the lowest to the
 * highest height in TerracingSession.TerracingStep increments. At each level it cuts out the band
 * of mesh between that level and the next step, traces the band's boundary loops, unions and
 * cleans them with Clipper, turns them into Revit curve loops at the level's height and hands them
 * to BuildDynamicMesh as floors, roofs or ceilings according to TerracingSession.Category. All
 * changes run inside one transaction group that is assimilated at the end.
 */
using Autodesk.Revit.DB;
using ClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;
using Terracing;
using Terracing.Build;
using Terracing.Entities;

internal sealed partial class TerraceBuilder
{
    sealed partial class DelegateCache
    {
        /// <summary>
        /// Delegates are created from Instance on first use and kept here, so later calls reuse the
        /// same objects.
        /// </summary>
        public static Func<Mesh, g3.DMesh3> ConvertMesh = null;
        public static Func<g3.DMesh3, g3.DMesh3> CopyDMesh = null;
        public static Func<XYZ, double> VertexMinHeight = null;
        public static Func<XYZ, double> VertexMaxHeight = null;
        public static Func<List<IntPoint>, bool> IsNonEmptyPath = null;
        public static Func<(CurveLoop loop, bool isInside), bool> IsValidContour = null;
        public static Func<(CurveLoop loop, bool isInside), bool> IsSubstantialContour = null;
        public static Func<(CurveLoop loop, bool isInside), bool> IsOuterContour = null;
        public static Func<(CurveLoop loop, bool isInside), (CurveLoop loop, bool isInside)> FlipContour = null;
        public static readonly DelegateCache Instance = new DelegateCache();
    }
    public static void BuildTerraces(Element element)
    {
        var contours = default(List<(CurveLoop loop, bool isInside)>);
        var points = default(List<XYZ>);
        using (var group = new TransactionGroup(RevitContext.ActiveDocument))
        {
            group.Start(LanguageResources.Translate("StatTransactionTerracing"));
            var meshes = new List<Mesh>();
            // Only floors and topography surfaces give meshes; any other element leaves the list
            // empty and leads to the rollback below.
            switch ((object)element)
            {
                case Floor floor:
                    meshes = GeometryHelpers.MeshFacesWithOffset(GeometryHelpers.GetTopFaces(floor), 0.75);
                    break;
                case Autodesk.Revit.DB.Architecture.TopographySurface surface:
                    meshes = GeometryHelpers.GetSurfaceMeshes(surface);
                    break;
            }
            var converted = meshes.Select(DelegateCache.ConvertMesh ?? (DelegateCache.ConvertMesh = new Func<Mesh, g3.DMesh3>(DelegateCache.Instance.ToDMesh))).Select(DelegateCache.CopyDMesh ?? (DelegateCache.CopyDMesh = new Func<g3.DMesh3, g3.DMesh3>(DelegateCache.Instance.CopyMesh))).ToList();
            // Nothing to terrace: the group is rolled back so no transaction from this call is
            // kept.
            if (converted.Count.Equals(0))
            {
                group.RollBack();
                return;
            }
            // Starting from MaxValue and MinValue lets the first vertex set both bounds; the range
            // covers every vertex of every mesh.
            double minHeight = double.MaxValue;
            double maxHeight = double.MinValue;
            foreach (var mesh in meshes)
            {
                var low = mesh.Vertices.Min(DelegateCache.VertexMinHeight ?? (DelegateCache.VertexMinHeight = new Func<XYZ, double>(DelegateCache.Instance.GetMinZ)));
                if (low < minHeight)
                {
                    minHeight = low;
                }
                var high = mesh.Vertices.Max(DelegateCache.VertexMaxHeight ?? (DelegateCache.VertexMaxHeight = new Func<XYZ, double>(DelegateCache.Instance.GetMaxZ)));
                if (high > maxHeight)
                {
                    maxHeight = high;
                }
            }
            // Rounding to nine decimals removes float noise, e.g. 10.0000000000004 becomes 10, so
            // the level loop's end test is not thrown off by it.
            minHeight = Math.Round(minHeight, 9);
            maxHeight = Math.Round(maxHeight, 9);
            var combined = new g3.DMesh3(true);
            foreach (var mesh in meshes)
            {
                var part = MeshConversion.ToDMesh(mesh);
                // A part that fails to append is skipped, and the remaining parts still form the
                // combined mesh.
                try
                {
                    g3.MeshEditor.Append(combined, part);
                }
                catch
                {
                }
            }
            // Example: heights 0 to 1 with a step of 0.3 give levels 0, 0.3, 0.6 and 0.9; the last
            // band reaches above the top.
            var level = minHeight;
            while (level < maxHeight)
            {
                // A new state per level keeps each level's band mesh and tolerance apart from the
                // next; the cuts start from a fresh copy of the merged mesh because they change
                // the mesh they work on.
                var state = new ContourState();
                state.Mesh = new g3.DMesh3(combined, true);
                // The first cut removes the surface below level and the second the surface above
                // level plus one step, leaving only that band; the mesh is copied again after each
                // cut.
                var lowerCut = new g3.MeshPlaneCut(state.Mesh, new g3.Vector3d(0.0d, 0.0d, level), new g3.Vector3d(0.0d, 0.0d, -1.0d));
                lowerCut.Cut();
                state.Mesh = new g3.DMesh3(state.Mesh, true);
                var upperCut = new g3.MeshPlaneCut(state.Mesh, new g3.Vector3d(0.0d, 0.0d, level + TerracingSession.TerracingStep), new g3.Vector3d(0.0d, 0.0d, 1.0d));
                upperCut.Cut();
                state.Mesh = new g3.DMesh3(state.Mesh, true);
                // The boundary loops are the open edges of the band, i.e. its outline along the
                // cuts and the surface's own edges.
                var boundaryLoops = new g3.MeshBoundaryLoops(state.Mesh, true).ToList();
                var loopPoints = boundaryLoops.Select(new Func<g3.EdgeLoop, List<XYZ>>(state.ToPoints)).ToList();
                var digits = 4;
                // With four digits the scale is 100000, so X 12.34567 rounds to 12.3457 and
                // becomes 1234570 in Clipper's integer coordinates.
                var scale = (long)Math.Pow(10.0d, digits + 1);
                var paths = new List<List<IntPoint>>();
                foreach (var loop in loopPoints)
                {
                    var path = new List<IntPoint>();
                    foreach (var point in loop)
                    {
                        var px = (long)(Math.Round(point.X, digits) * scale);
                        var py = (long)(Math.Round(point.Y, digits) * scale);
                        path.Add(new IntPoint(px, py));
                    }
                    paths.Add(path);
                }
                paths = paths.Where(DelegateCache.IsNonEmptyPath ?? (DelegateCache.IsNonEmptyPath = new Func<List<IntPoint>, bool>(DelegateCache.Instance.HasPoints))).ToList();
                var tree = new PolyTree();
                var clipper = new Clipper();
                clipper.AddPolygons(paths, PolyType.ptSubject);
                // The even-odd union merges overlapping loops into outlines with holes, which
                // CollectPolyNodes reads from the tree as path and flag pairs.
                clipper.Execute(ClipType.ctUnion, tree, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);
                var nodes = new List<(List<IntPoint>, bool)>();
                CurveGeometry.CollectPolyNodes(tree, ref nodes);
                contours = new List<(CurveLoop loop, bool isInside)>();
                foreach ((var nodePath, var isInside) in nodes)
                {
                    points = new List<XYZ>();
                    for (var index = 0; index < nodePath.Count; index++)
                    {
                        // Dividing by the same scale undoes the integer conversion, and every
                        // point is placed at this level's height.
                        var px = nodePath[index].X / (double)scale;
                        var py = nodePath[index].Y / (double)scale;
                        points.Add(new XYZ(px, py, level));
                    }
                    points = CurveGeometry.DeduplicatePoints(points);
                    // Drops any point closer than RevitContext.Tolerance to the one before it,
                    // comparing the last point with the first; index only advances when the gap is
                    // large enough, so several close points in a row are all removed.
                    for (var index = 0; index < points.Count;)
                    {
                        var next = index.Equals(points.Count - 1) ? 0 : (index + 1);
                        var distance = points[index].DistanceTo(points[next]);
                        if (distance >= RevitContext.Tolerance)
                        {
                            index++;
                        }
                        else
                        {
                            points.RemoveAt(next);
                        }
                    }
                    // Fewer than three distinct points cannot bound an area, so such a contour is
                    // dropped.
                    if (!(points.Count < 3))
                    {
                        var curveLoop = new CurveLoop();
                        for (var index = 0; index < points.Count; index++)
                        {
                            var next = index.Equals(points.Count - 1) ? 0 : (index + 1);
                            var line = Line.CreateBound(points[index], points[next]);
                            curveLoop.Append(line);
                        }
                        if (!curveLoop.IsOpen())
                        {
                            contours.Add((curveLoop, isInside));
                        }
                    }
                }
                var simplified = new List<(CurveLoop loop, bool isInside)>();
                for (var index = 0; index < contours.Count; index++)
                {
                    // Each loop goes through three simplifications in turn; a null from the last
                    // one drops the contour.
                    var loop = CurveGeometry.RemoveCollinearPoints(contours[index].loop);
                    loop = CurveGeometry.SimplifyLoopDouglasPeucker(loop);
                    loop = CurveGeometry.SimplifyWithClipper(loop);
                    if (loop != null)
                    {
                        simplified.Add((loop, contours[index].isInside));
                    }
                }
                // The filters run in this order: IsValid, IsSubstantial, IsOuter, and then every
                // remaining contour is passed through Flip.
                contours = simplified.Where(DelegateCache.IsValidContour ?? (DelegateCache.IsValidContour = new Func<(CurveLoop loop, bool isInside), bool>(DelegateCache.Instance.IsValid))).ToList();
                contours = contours.Where(DelegateCache.IsSubstantialContour ?? (DelegateCache.IsSubstantialContour = new Func<(CurveLoop loop, bool isInside), bool>(DelegateCache.Instance.IsSubstantial))).Where(DelegateCache.IsOuterContour ?? (DelegateCache.IsOuterContour = new Func<(CurveLoop loop, bool isInside), bool>(DelegateCache.Instance.IsOuter))).ToList();
                contours = contours.Select(DelegateCache.FlipContour ?? (DelegateCache.FlipContour = new Func<(CurveLoop loop, bool isInside), (CurveLoop loop, bool isInside)>(DelegateCache.Instance.Flip))).ToList();
                // IsLargeEnough is bound to this state object, so its tolerance must be set before
                // the filter runs.
                state.Tolerance = 0.01d;
                contours = contours.Where(new Func<(CurveLoop loop, bool isInside), bool>(state.IsLargeEnough)).ToList();
                // A level with no contours creates nothing, but the level still advances so the
                // loop can end.
                if (contours.Count.Equals(0))
                {
                    level += TerracingSession.TerracingStep;
                }
                else
                {
                    var contourLevel = new ContourLevel(contours);
                    // With a positive Overlapping, loops flagged inside are offset by minus the
                    // amount and all others by plus it, so a value of 0.5 gives offsets of -0.5
                    // and 0.5.
                    if (TerracingSession.Overlapping > 0.0d)
                    {
                        var offsetContours = new List<(CurveLoop, bool)>();
                        foreach (var contour in contourLevel.Contours)
                        {
                            CurveLoop offsetLoop;
                            var inside = contour.Item2;
                            if (contour.Item2)
                            {
                                offsetLoop = CurveLoopSimplifier.OffsetLoop(contour.Item1, -TerracingSession.Overlapping);
                            }
                            else
                            {
                                offsetLoop = CurveLoopSimplifier.OffsetLoop(contour.Item1, TerracingSession.Overlapping);
                            }
                            offsetContours.Add((offsetLoop, inside));
                        }
                        contourLevel = new ContourLevel(offsetContours);
                    }
                    // Each builder call gets a list holding only this level; a category other than
                    // Floor, Roof or Ceiling creates nothing.
                    var levels = new List<ContourLevel>();
                    levels.Add(contourLevel);
                    if (TerracingSession.Category.Equals(ProductCategory.Floor))
                    {
                        BuildDynamicMesh.CreateFloors(element, levels, level);
                    }
                    else if (TerracingSession.Category.Equals(ProductCategory.Roof))
                    {
                        BuildDynamicMesh.CreateRoofs(element, levels, level);
                    }
                    else if (TerracingSession.Category.Equals(ProductCategory.Ceiling))
                    {
                        BuildDynamicMesh.CreateCeilings(element, levels, level);
                    }
                    level += TerracingSession.TerracingStep;
                }
            }
            // Assimilating merges the transactions made during the loop into one undoable step.
            group.Assimilate();
        }
    }
    sealed partial class ContourState
    {
        public g3.DMesh3 Mesh;
        public double Tolerance;
        public Func<int, XYZ> VertexAt;
    }
}
