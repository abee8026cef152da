/*
 * Trims the end of an alignment structure against a polyline of cutter edges, for cross sections
 * with an AlignToEdge profile that sit exactly at the start or end. GetCrossSectionGeometry builds
 * a solid from the profile along a line running away from that end. It then joins the cutter edge
 * end points into a loop kept in _completedEdge and cuts the solid with it. Last, it cuts the
 * alignment's reference surface solids the same way and swaps the pieces into
 * ReferenceSurfaceGeometry. A one-curve loop is cut with a half-space plane; longer loops, and
 * failed plane cuts, subtract an extruded band instead.
 */
using Rectangle = RTree.Rectangle;
using CrossSection = AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection; // the tool's cross section, not the global AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection namespace of another part
using Autodesk.Revit.DB;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using AlignmentCreator.Geometry.Curves;
using RTree;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

internal sealed class CrossSectionBuilder
{
    private readonly EnvAlignment _envAlignment;
    /// <summary>
    /// Edge loop for the current call, set in GetCrossSectionGeometry and read by both cut methods
    /// and by SubnstractGround. It keeps its last value between calls.
    /// </summary>
    private CurveLoop _completedEdge;

    // --- plane used by the last half-space cut
    private Plane _halfWorldPlane;

    public CrossSectionBuilder(EnvAlignment envAlignment)
    {
        _envAlignment = envAlignment;
    }

    public IEnumerable<GeometryObject> GetCrossSectionGeometry(
        AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection crossSection,
        bool isDirect)
    {
        var result = new List<GeometryObject>();

        // 0. preconditions
        if (crossSection?.Profile?.ProfileType != ProfileType.AlignToEdge ||
            crossSection.Profile.AlignToEdgeSettings?.CutterEdges?.Any() != true ||
            (crossSection.NormalizedParameter != 0 &&
             crossSection.NormalizedParameter != 1))
            return result;

        // 1. build the cutter solid along the trajectory
        //    -------------------------------------------------
        var profile = new CrossProfile()
        {
            ProfileLoop = CurveLoop.CreateViaCopy(crossSection.Profile.ProfileLoop)
        };

        var center = _envAlignment.Structure.GetPointByNormalizatedParameter(
            crossSection.NormalizedParameter, out _);

        var dir = _envAlignment.Structure.GetDirectionAtNormalizedParameter(
            crossSection.NormalizedParameter);
        // The returned direction is reversed at parameter 0 and kept at 1. This signed dir also
        // chooses, further down, which side the cuts work on.
        if (crossSection.NormalizedParameter == 0)
            dir = dir.Negate();

        // A single straight segment as long as the whole trajectory, starting at the end point.
        var line = CurveLoop.Create(new List<Curve>()
        {
            Line.CreateBound(center, center + dir * _envAlignment.Structure.TrajectoryLength),
        });

        var cutter = new CrossSectionSolidBuilder(_envAlignment, false);
        // The same profile is used as both start and end section over parameters 0 and 1. Only the
        // first Solid produced is used; if there is none, no geometry is returned.
        var solid = cutter.CreateSolids(_envAlignment, line, profile, profile,
                new List<double> { 0, 1 }, out _, out _)
            .OfType<Solid>()
            .FirstOrDefault();

        if (solid is null)
            return result;

        // 2. collect the end points of the cutter edges
        var edges = crossSection.Profile.AlignToEdgeSettings
            .CutterEdges
            .SelectMany(c => new XYZ[]
            {
        c.GetEndPoint(0),
        c.GetEndPoint(1)
            })
            .DistinctByDistance(GeometrySettings.ShortCurveTolerance);

        // At least two distinct points are needed to form a segment.
        if (edges.Count < 2)
            return result;

        // 2b.  build a *single* cutter loop out of those points
        var simplified = CurveFunctions.Simplify(Enumerable.Range(0, edges.Count - 1)
            .Select<int, Curve>(i => Line.CreateBound(edges[i], edges[i + 1])));
        if (!CollectionUtilities.AnyItems(simplified))
            return result;

        // CurveLoop.Create throws when the curves are not joined end to end; in that case no
        // geometry is returned.
        try
        {
            _completedEdge = CurveLoop.Create(simplified);
        }
        catch
        {
            return result;
        }

        var curves = _completedEdge.ToList();
        // extend line a bit
        var first = curves.First() as Line;
        first = Line.CreateBound(first.GetEndPoint(0) + first.Direction.Negate() * GeometrySettings.GeometryOffset, first.GetEndPoint(1));
        curves.RemoveAt(0);
        curves.Insert(0, first);

        var last = curves.Last() as Line;
        last = Line.CreateBound(last.GetEndPoint(0), last.GetEndPoint(1) + last.Direction * GeometrySettings.GeometryOffset);
        curves.RemoveAt(curves.Count - 1);
        curves.Add(last);

        try
        {
            _completedEdge = CurveLoop.Create(curves);
        }
        catch
        {
            return result;
        }

        result = GetSolidsAfterHalfSpaceCut(solid, dir, isDirect);

        // 3. cut the reference surfaces in the same way
        SubnstractGround(isDirect ? dir : dir.Negate());

        return result.Where(x => x is not null);
    }

    // ------------------------------------------------------------------ //
    //                          internal helpers                          //
    // ------------------------------------------------------------------ //

    // Robust “keep-the-correct-remainder” logic
    private List<GeometryObject> GetSolidsAfterHalfSpaceCut(Solid input, XYZ direction, bool isDirect)
    {
        var result = new List<GeometryObject>();

        if (_completedEdge.Count().Equals(1))
        {
            // ---------- single edge -> half-space cut -------------
            var parts = new List<GeometryObject>();
            try
            {
                // The normal is horizontal: the edge's projected direction crossed with Z and
                // negated, then flipped once more when isDirect is true. So isDirect decides which
                // side of the edge is kept.
                var normal = GeneralExtensions.GetProjectDirection(_completedEdge);
                normal = normal.CrossProduct(XYZ.BasisZ).Negate();
                if (isDirect)
                    normal = normal.Negate();

                _halfWorldPlane = Plane.CreateByNormalAndOrigin(
                                      normal,
                                      _completedEdge.First().GetEndPoint(0));   // cut-plane origin

                // CutWithHalfSpace keeps the part of the solid on the side the plane normal points
                // to. A null result or any exception leaves parts empty, which sends the work to
                // the extrusion fallback.
                var half = BooleanOperationsUtils.CutWithHalfSpace(input, _halfWorldPlane);
                if (half != null)
                    parts.Add(half);
            }
            catch (Exception)
            {
            }

            // if the half-space cut gave nothing … fall back to extrusion
            if (!CollectionUtilities.AnyItems(parts))
                parts = GetSolidsAfterHalfSpaceCutFallback(input, direction, false);

            result.AddRange(parts);
        }
        else
        {
            // ---------- several edges -> extrusion difference ------------
            result = GetSolidsAfterHalfSpaceCutFallback(input, direction, false);
        }

        return result;
    }

    // ------------------------------------------------------------------
    //  Fallback: extrude the area between the edge and its offset copy
    // ------------------------------------------------------------------
    private List<GeometryObject> GetSolidsAfterHalfSpaceCutFallback(Solid input,
                                                                   XYZ direction, bool intersect)
    {
        List<GeometryObject> result = new List<GeometryObject>() { };

        // Without an edge loop nothing is cut, and the empty list is returned.
        if (_completedEdge is null || !_completedEdge.Any())
            return result;

        BoundingBoxXYZ bb = input.GetBoundingBox();
        // small extra margin top/bottom for tolerances
        var extraMargin = 1;
        // The band spans the solid's bounding box height plus a margin of 1 above and below. For
        // example, a box from z 0 to 10 gives zMin -1, zMax 11 and height 12.
        double zMin = bb.Transform.OfPoint(bb.Min).Z - extraMargin;
        double zMax = bb.Transform.OfPoint(bb.Max).Z + extraMargin;
        double height = Math.Abs(zMax - zMin);

        // The band width is the edge's maximum width plus GeometryOffset. The copy moves against
        // direction, so the band lies on that side of the edge.
        double offset = GeneralExtensions.GetMaxWidth(_completedEdge, true) + GeometrySettings.GeometryOffset;
        var move = Transform.CreateTranslation(direction.Negate()*offset);

        // ▌ offset copy of the edge, reversed
        var diag = CurveLoop.CreateViaTransform(_completedEdge, move);
        // Flipping the offset copy makes the ring run: edge, connector s1, the copy backwards,
        // then connector s2 back to the edge start. The ring closes without repeating a segment.
        diag.Flip();

        var s1 = Line.CreateBound(_completedEdge.Last().GetEndPoint(1),
                                  diag.First().GetEndPoint(0));
        var s2 = Line.CreateBound(diag.Last().GetEndPoint(1),
                                  _completedEdge.First().GetEndPoint(0));

        // final closed path — NO closing line added twice
        List<Curve> path = new List<Curve>();
        path.AddRange(_completedEdge);
        path.Add(s1);
        path.AddRange(diag);
        path.Add(s2);
        try
        {
            CurveLoop loop = null;
            try
            {
                loop = CurveLoop.Create(path);
            }
            catch (Exception)
            {
            }
            if (loop is null)
                return result;

            // The flat ring is moved down to zMin and extruded straight up by height, so the prism
            // covers the solid's full vertical extent.
            loop = GeneralExtensions.TranslateToZ(loop, zMin);
            Solid sweep = null;
            try
            {
                sweep = GeometryCreationUtilities.CreateExtrusionGeometry(
                    (IList<CurveLoop>)new List<CurveLoop>() { loop }, XYZ.BasisZ, height);
            }
            catch (Exception)
            {
            }
            if (sweep is null)
                return result;

            // boolean difference (or intersection) with the extruded area
            try
            {
                Solid goodPart = null;
                // With intersect false the band is removed from the solid; otherwise only the
                // overlap is kept. A null or thrown result leaves the list empty, meaning no cut.
                if (!intersect)
                    goodPart = BooleanOperationsUtils.ExecuteBooleanOperation(input, sweep, BooleanOperationsType.Difference);
                else
                    goodPart = BooleanOperationsUtils.ExecuteBooleanOperation(input, sweep, BooleanOperationsType.Intersect);
                if (goodPart != null)
                    result.Add(goodPart);
            }
            catch (Exception)
            {
            }
        }
        catch
        {
        }
        return result;
    }

    private void SubnstractGround(XYZ direction)
    {
        // 1. nothing to do without reference surfaces
        var refs = _envAlignment?.ReferenceSurfaceGeometry;
        if (refs is null || !refs.Any())
            return;

        // 1) Build spatial index for all reference surfaces
        var rTree = new RTree<GeometryObject>();
        foreach (var geom in _envAlignment.ReferenceSurfaceGeometry)
        {
            Rectangle rect = null;
            if (geom is Solid solid)
            {
                rect = Convert(solid);
            }
            else if (geom is Mesh mesh)
            {
                rect = Convert(mesh);
            }

            if (rect == null)
                continue;
            rTree.Add(rect, geom);
        }

        // 2) Query intersections with the cut loop bounding box
        var cutRect = Convert(_completedEdge);
        var intersecting = rTree.Intersects(cutRect);
        if (!intersecting.Any()) { return; }

        // 3) Process only the intersecting geometry on the calling thread
        var outputs = new ConcurrentBag<(GeometryObject original, List<GeometryObject> output)>();
        foreach (var original in intersecting)
        {
            // Meshes are not cut; only solids go through the half-space cut.
            if (original is not Solid)
                continue;
            // Called with isDirect false; direction only matters if the extrusion path is taken.
            var output = GetSolidsAfterHalfSpaceCut(original as Solid, direction, false);
            // A cut that returns nothing leaves the original surface unchanged.
            if (!output.Any())
                continue;

            // Collect original + result for a single-thread merge
            outputs.Add((original, output));
        }

        // Each original is removed and its pieces are appended at the end, so cut surfaces do not
        // keep their former positions in the list.
        foreach (var pair in outputs)
        {
            // remove the old element
            _envAlignment.ReferenceSurfaceGeometry.Remove(pair.original);
            // add all sub-solids
            _envAlignment.ReferenceSurfaceGeometry.AddRange(pair.output);
        }
    }

    // Helper to compute a Rectangle from Solid bounding box
    private Rectangle Convert(Solid solid)
    {
        // Bounding box
        BoundingBoxXYZ geomBox = solid.GetBoundingBox();
        // Solid bounds in world coords
        var solidRect = Convert(new List<XYZ> { geomBox.Transform.OfPoint(geomBox.Min), geomBox.Transform.OfPoint(geomBox.Max)});

        return solidRect;
    }
    private Rectangle Convert(Mesh solid)
    {
        // From all mesh vertices
        return Convert(solid.Vertices);
    }

    private Rectangle Convert(CurveLoop curveLoop)
    {
        // Collect endpoints of each curve
        var pts = curveLoop.Select(c => c.GetEndPoint(0)).ToList();
        // Final endpoint of loop
        pts.Add(curveLoop.Last().GetEndPoint(1));

        var rect = Convert(pts);
        return rect;
    }

    private Rectangle Convert(IList<XYZ> curveLoop)
    {
        // compute min/max
        float minX = (float)curveLoop.Min(p => p.X);
        float minY = (float)curveLoop.Min(p => p.Y);
        float maxX = (float)curveLoop.Max(p => p.X);
        float maxY = (float)curveLoop.Max(p => p.Y);

        return new Rectangle(minX, minY, maxX, maxY, 0f, 0f);
    }

}
