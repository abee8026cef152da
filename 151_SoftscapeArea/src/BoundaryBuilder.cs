/*
 * Turns a Revit element's footprint, or a list of points, into flat closed curve loops and then
 * reshapes those loops into a styled planting boundary. CollectLoops picks a footprint source by
 * element kind (host mesh, topography mesh, spatial boundary segments or zone boundary), converts
 * each through g3 polygons back to CurveLoops, and GetLoopGroups groups the results. OffsetLoop
 * grows or shrinks a loop by the gap plus a style margin with a Clipper2 offset, then replaces its
 * straight runs with arcs. Style, gap and wave radius are fixed in the constructor and shared by
 * every later call, and rebuilt loops are placed at elevation zero.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Clipper2Lib;
using g3;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class BoundaryBuilder
{
    /// <summary>
    /// Set only by the first constructor; it stays null when the settings-only constructor is used.
    /// </summary>
    private Autodesk.Revit.DB.Document document;
    /// <summary>
    /// Base offset for OffsetLoop and GetLoopMeasure; host and topography polygons are also
    /// inflated by it when it is positive.
    /// </summary>
    private double boundaryGap;
    /// <summary>
    /// Half the settings' average ratio, so a ratio of 2 gives 1. It sets the target arc size in
    /// BuildArcs, the minimum run length in BuildStyledLoop and the Cloud margin in GetStyleOffset.
    /// </summary>
    private double waveRadius;
    /// <summary>
    /// Read by OffsetLoop, InvertStyle and GetStyleOffset; Opening turns off both the offset and
    /// the arc styling.
    /// </summary>
    private SoftscapeArea.Entities.Groups.BoundaryStyleType boundaryStyle;

    public BoundaryBuilder(Autodesk.Revit.DB.Document document, EnvPlantingSettings settings, bool asOpening = false)
    {
        this.document = document;
        // The settings style is read first so that asOpening can override it; the gap and radius
        // are still read from settings either way.
        this.boundaryStyle = settings.GetBoundaryStyle();
        if (asOpening)
            this.boundaryStyle = SoftscapeArea.Entities.Groups.BoundaryStyleType.Opening;
        this.boundaryGap = settings.GetBoundaryGap();
        this.waveRadius = settings.GetAverageRatio() / 2.0;
    }

    /// <summary>
    /// Same setup as the other constructor but without a document.
    /// </summary>
    public BoundaryBuilder(EnvPlantingSettings settings, bool asOpening = false)
    {
        this.boundaryStyle = settings.GetBoundaryStyle();
        if (asOpening)
            this.boundaryStyle = SoftscapeArea.Entities.Groups.BoundaryStyleType.Opening;
        this.boundaryGap = settings.GetBoundaryGap();
        this.waveRadius = settings.GetAverageRatio() / 2.0;
    }

    /// <summary>
    /// Returns an empty CurveLoop for a null or empty list, and also when fewer than three distinct
    /// points remain after PointsToLoop drops near-duplicates.
    /// </summary>
    public CurveLoop CreateLoop(List<XYZ> points)
    {
        return this.CreateLoopFromPoints(points);
    }

    public List<List<CurveLoop>> GetLoopGroups(Autodesk.Revit.DB.Element element)
    {
        List<CurveLoop> curveLoopList = this.CollectLoops(element);
        // An invalid, unsupported or empty element yields an empty list rather than null.
        // Otherwise ExporterIFCUtils.SortCurveLoops groups each outer loop with the loops inside
        // it, and each group is copied into a List.
        return curveLoopList == null || !CollectionChecks.HasItems<CurveLoop>((IList<CurveLoop>)curveLoopList) ? new List<List<CurveLoop>>() : ExporterIFCUtils.SortCurveLoops((IList<CurveLoop>)curveLoopList).Select<IList<CurveLoop>, List<CurveLoop>>((Func<IList<CurveLoop>, List<CurveLoop>>)(loops => loops.ToList<CurveLoop>())).ToList<List<CurveLoop>>();
    }

    public CurveLoop OffsetLoop(CurveLoop loop, bool reverse)
    {
        // Reversing swaps Cloud and ReverseCloud so arcs bulge the other way; every other style
        // passes through unchanged.
        SoftscapeArea.Entities.Groups.BoundaryStyleType boundaryStyleType = reverse ? this.InvertStyle(this.boundaryStyle) : this.boundaryStyle;
        double styleOffset = this.GetStyleOffset();
        // Worked example: gap 0.5 and waveRadius 1 with Cloud give 0.5 + 0.6 = 1.1; with reverse
        // it becomes -1.1 and the style becomes ReverseCloud.
        double offset = this.boundaryGap + styleOffset;
        if (reverse)
            offset *= -1.0;
        CurveLoop curveLoop = loop;
        // Opening loops keep their exact shape, and ApplyStyle also returns them untouched.
        if (this.boundaryStyle == SoftscapeArea.Entities.Groups.BoundaryStyleType.Opening)
            offset = 0.0;
        // Skips the polygon round trip for offsets within 1E-06, so a zero offset leaves the
        // loop's own curves and elevation in place.
        if (Math.Abs(offset) > 1E-06)
            curveLoop = NormalizeLoop(loop, offset);
        return this.ApplyStyle(curveLoop, boundaryStyleType);
    }

    /// <summary>
    /// Area of the loop after applying only the gap, without the Cloud margin or any styling, so
    /// the measure follows the plain offset outline.
    /// </summary>
    public double GetLoopMeasure(CurveLoop loop, bool reverse)
    {
        double offset = this.boundaryGap;
        if (reverse)
            offset *= -1.0;
        CurveLoop curveLoop = loop;
        if (this.boundaryStyle == SoftscapeArea.Entities.Groups.BoundaryStyleType.Opening)
            offset = 0.0;
        if (Math.Abs(offset) > 1E-06)
            curveLoop = NormalizeLoop(loop, offset);
        return CurveLoopGeometry.GetLoopArea(curveLoop);
    }

    private List<CurveLoop> CollectLoops(Autodesk.Revit.DB.Element element)
    {
        // A null element gives a null bool, which GetValueOrDefault treats as false, so null and
        // invalid elements both yield an empty list.
        bool? isValidObject = element?.IsValidObject;
        if (!isValidObject.GetValueOrDefault())
            return new List<CurveLoop>();
        List<GeneralPolygon2d> polygons = new List<GeneralPolygon2d>();
        // Exactly one source is used, checked in this order; any other element kind leaves the
        // polygon list empty.
        if (element is HostObject host)
            polygons = this.GetHostObjectPolygons(host);
        else if (element is Autodesk.Revit.DB.Architecture.TopographySurface topography)
            polygons = this.GetTopographyPolygons(topography);
        else if (element is SpatialElement spatial)
            polygons = this.GetSpatialPolygons(spatial);
        else if (element is Autodesk.Revit.DB.Mechanical.Zone zone)
            polygons = this.GetZonePolygons(zone);
        List<CurveLoop> curveLoopList = new List<CurveLoop>();
        foreach (GeneralPolygon2d polygon in polygons)
        {
            // Each outer loop is added before its own holes, keeping a polygon's loops next to
            // each other for later sorting.
            CurveLoop outerLoop = PolygonToLoop(polygon.Outer, 0.0);
            // Collinear runs of the rebuilt loop are merged, so a straight edge split by many mesh
            // vertices becomes one line.
            CurveLoop mergedOuterLoop = CurveLoop.Create((IList<Curve>)this.MergeCollinearLines(outerLoop.ToList<Curve>()));
            curveLoopList.Add(mergedOuterLoop);
            foreach (Polygon2d hole in polygon.Holes)
            {
                CurveLoop holeLoop = PolygonToLoop(hole, 0.0);
                CurveLoop mergedHoleLoop = CurveLoop.Create((IList<Curve>)this.MergeCollinearLines(holeLoop.ToList<Curve>()));
                curveLoopList.Add(mergedHoleLoop);
            }
        }
        return curveLoopList;
    }

    private CurveLoop CreateLoopFromPoints(List<XYZ> points)
    {
        // Returns an empty loop for a null or empty list instead of calling PointsToLoop.
        return !CollectionChecks.HasItems<XYZ>((IList<XYZ>)points) ? new CurveLoop() : PointsToLoop(points, 0.0);
    }

    /// <summary>
    /// None and Opening return the loop as given; every other value, including any unlisted one, is
    /// routed to BuildStyledLoop.
    /// </summary>
    private CurveLoop ApplyStyle(CurveLoop loop, SoftscapeArea.Entities.Groups.BoundaryStyleType style)
    {
        switch (style)
        {
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.None:
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.Opening:
                return loop;
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.Cloud:
                return this.BuildStyledLoop(loop, style);
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.ReverseCloud:
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.Wave:
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.Zigzag:
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.Bubble:
                return this.BuildStyledLoop(loop, style);
            default:
                return this.BuildStyledLoop(loop, style);
        }
    }

    /// <summary>
    /// Called only with the current style, so returning the field in the fall-through cases returns
    /// the input.
    /// </summary>
    private SoftscapeArea.Entities.Groups.BoundaryStyleType InvertStyle(
      SoftscapeArea.Entities.Groups.BoundaryStyleType style)
    {
        switch (style)
        {
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.Cloud:
                return SoftscapeArea.Entities.Groups.BoundaryStyleType.ReverseCloud;
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.ReverseCloud:
                return SoftscapeArea.Entities.Groups.BoundaryStyleType.Cloud;
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.None:
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.Wave:
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.Zigzag:
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.Bubble:
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.Opening:
                return this.boundaryStyle;
            default:
                return this.boundaryStyle;
        }
    }

    /// <summary>
    /// Only Cloud gets an extra outward margin, 0.6 of the wave radius, matching the 0.6 bulge
    /// factor used for arcs in BuildArcs.
    /// </summary>
    private double GetStyleOffset()
    {
        switch (this.boundaryStyle)
        {
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.Cloud:
                return 0.6 * this.waveRadius;
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.None:
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.ReverseCloud:
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.Wave:
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.Zigzag:
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.Bubble:
            case SoftscapeArea.Entities.Groups.BoundaryStyleType.Opening:
                return 0.0;
            default:
                return 0.0;
        }
    }

    /// <summary>
    /// Returns an empty CurveLoop, never null, when the polygon cannot give a closed loop of at
    /// least three distinct points.
    /// </summary>
    internal static CurveLoop PolygonToLoop(Polygon2d polygon, double elevation)
    {
        CurveLoop result = new CurveLoop();
        IReadOnlyCollection<Vector2d> vertices = polygon.Vertices;
        // Polygons with fewer than three vertices cannot enclose an area.
        if (((IEnumerable<Vector2d>)vertices).Count<Vector2d>() < 3)
            return result;
        List<XYZ> points = new List<XYZ>();
        if (((IEnumerable<Vector2d>)vertices).Any<Vector2d>())
        {
            XYZ firstPoint = new XYZ(vertices.ElementAt<Vector2d>(0).x, vertices.ElementAt<Vector2d>(0).y, elevation);
            points.Add(firstPoint);
            for (int index = 1; index < vertices.Count; ++index)
            {
                XYZ point = new XYZ(vertices.ElementAt<Vector2d>(index).x, vertices.ElementAt<Vector2d>(index).y, elevation);
                // Each point is compared with the last kept point, not the previous raw vertex, so
                // a cluster of nearby vertices collapses to its first one.
                if (point.DistanceTo(points.Last<XYZ>()) > AppConfig.DefaultTolerance)
                    points.Add(point);
            }
            // Drops an explicit closing vertex: for (0,0),(1,0),(1,1),(0,0) the last point matches
            // the first, leaving a three-point triangle.
            if (points.Count > 1 && points.Last<XYZ>().DistanceTo(points.First<XYZ>()) < AppConfig.DefaultTolerance)
                points.RemoveAt(points.Count - 1);
        }
        if (points.Count < 3)
            return result;
        CurveLoop loop = new CurveLoop();
        // The modulo makes the final segment run from the last point back to the first, closing
        // the loop.
        for (int index = 0; index < points.Count; ++index)
        {
            XYZ start = points[index];
            XYZ end = points[(index + 1) % points.Count];
            if (!start.IsAlmostEqualTo(end))
                loop.Append((Curve)Line.CreateBound(start, end));
        }
        // An open loop falls back to the empty result rather than returning a partial outline.
        if (!loop.IsOpen() && ((IEnumerable<Curve>)loop).Any<Curve>())
            result = loop;
        return result;
    }

    /// <summary>
    /// Same cleanup and closing as PolygonToLoop, but for XYZ input; the source Z values are
    /// discarded and every point is placed at the given elevation.
    /// </summary>
    internal static CurveLoop PointsToLoop(List<XYZ> sourcePoints, double elevation)
    {
        CurveLoop result = new CurveLoop();
        if (sourcePoints.Count < 3)
            return result;
        List<XYZ> points = new List<XYZ>();
        if (CollectionChecks.HasItems<XYZ>((IList<XYZ>)sourcePoints))
        {
            XYZ firstPoint = new XYZ(sourcePoints[0].X, sourcePoints[0].Y, elevation);
            points.Add(firstPoint);
            for (int index = 1; index < sourcePoints.Count; ++index)
            {
                XYZ point = new XYZ(sourcePoints[index].X, sourcePoints[index].Y, elevation);
                if (point.DistanceTo(points.Last<XYZ>()) > AppConfig.DefaultTolerance)
                    points.Add(point);
            }
            if (points.Count > 1 && points.Last<XYZ>().DistanceTo(points.First<XYZ>()) < AppConfig.DefaultTolerance)
                points.RemoveAt(points.Count - 1);
        }
        if (points.Count < 3)
            return result;
        CurveLoop loop = new CurveLoop();
        for (int index = 0; index < points.Count; ++index)
        {
            XYZ start = points[index];
            XYZ end = points[(index + 1) % points.Count];
            if (!start.IsAlmostEqualTo(end))
                loop.Append((Curve)Line.CreateBound(start, end));
        }
        if (!loop.IsOpen() && ((IEnumerable<Curve>)loop).Any<Curve>())
            result = loop;
        return result;
    }

    /// <summary>
    /// On any failure it returns the input loop unchanged, so callers always get a loop back. Only
    /// the outer boundary of the rebuilt polygon is returned, at elevation zero.
    /// </summary>
    internal static CurveLoop NormalizeLoop(CurveLoop loop, double offset)
    {
        try
        {
            GeneralPolygon2d generalPolygon2d = (GeneralPolygon2d)null;
            // Tessellation turns arcs into line points; near-duplicate points, such as the shared
            // end of one curve and start of the next, go through RemoveClosePoints with the
            // default tolerance.
            List<XYZ> list = RevitGeometryExtensions.RemoveClosePoints(loop.SelectMany<Curve, XYZ>((Func<Curve, IEnumerable<XYZ>>)(c => (IEnumerable<XYZ>)c.Tessellate())), AppConfig.DefaultTolerance);
            if (list.Count >= 3)
            {
                try
                {
                    Polygon2d polygon = new Polygon2d(list.Select<XYZ, Vector2d>((Func<XYZ, Vector2d>)(pt => new Vector2d(pt.X, pt.Y))));
                    // A failed inflation is swallowed, so the un-offset polygon is used rather
                    // than the original curves.
                    if (offset != 0.0)
                    {
                        try
                        {
                            polygon = InflatePolygon(polygon, offset);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    generalPolygon2d = new GeneralPolygon2d(polygon);
                }
                catch
                {
                }
            }
            // A null polygon means the points or polygon construction failed, so the original loop
            // is kept.
            return generalPolygon2d != null ? PolygonToLoop(generalPolygon2d.Outer, 0.0) : loop;
        }
        catch (Exception ex)
        {
            return loop;
        }
    }

    /// <summary>
    /// Projects a loop to an XY polygon and inflates it by the gap only when asked and the gap is
    /// positive. Null or fewer than three points gives null, which the callers filter out.
    /// </summary>
    private GeneralPolygon2d ToGeneralPolygon(CurveLoop loop, bool inflate)
    {
        if (loop == null)
            return (GeneralPolygon2d)null;
        try
        {
            List<XYZ> list = RevitGeometryExtensions.RemoveClosePoints(loop.SelectMany<Curve, XYZ>((Func<Curve, IEnumerable<XYZ>>)(w => (IEnumerable<XYZ>)w.Tessellate())), AppConfig.DefaultTolerance);
            if (list.Count >= 3)
            {
                Polygon2d input = new Polygon2d(list.Select<XYZ, Vector2d>((Func<XYZ, Vector2d>)(w => new Vector2d(w.X, w.Y))));
                if (inflate && this.boundaryGap > 0.0)
                {
                    try
                    {
                        input = InflatePolygon(input, this.boundaryGap);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                return new GeneralPolygon2d(input);
            }
        }
        catch
        {
        }
        return (GeneralPolygon2d)null;
    }

    /// <summary>
    /// Copies the vertices into a Clipper2 PathD, offsets it by the negated offset through
    /// OffsetPath, and copies the result back into a g3 Polygon2d.
    /// </summary>
    internal static Polygon2d InflatePolygon(Polygon2d polygon, double offset)
    {
        return new Polygon2d(((IEnumerable<PointD>)RevitGeometryExtensions.OffsetPath(new PathD((IEnumerable<PointD>)((IEnumerable<Vector2d>)polygon.Vertices).Select<Vector2d, PointD>((Func<Vector2d, PointD>)(w => new PointD(w.x, w.y))).ToArray<PointD>()), -offset)).Select<PointD, Vector2d>((Func<PointD, Vector2d>)(w => new Vector2d(w.x, w.y))));
    }

    /// <summary>
    /// Uses the first mesh in the topography geometry. Each boundary loop of the mesh becomes one
    /// polygon projected to XY, inflated by the gap when positive. Holes are not attached to their
    /// outer loops here.
    /// </summary>
    /// <summary>
    /// The boundary loops of the host's top-face mesh, widened by the boundary gap as a
    /// topography's are.
    /// </summary>
    private List<GeneralPolygon2d> GetHostObjectPolygons(HostObject host)
    {
        // A null Revit mesh or a failed conversion both end in the empty result below.
        Autodesk.Revit.DB.Mesh mesh = CurveLoopGeometry.GetMeshFromElement(host);
        DMesh3 boundaryMesh = mesh == null ? null : RevitGeometryExtensions.ToDMesh(mesh);
        List<GeneralPolygon2d> result = new List<GeneralPolygon2d>();
        if (boundaryMesh == null)
            return result;
        foreach (EdgeLoop boundaryLoop in new MeshBoundaryLoops(boundaryMesh, true))
        {
            // Mesh vertices are projected onto XY by dropping Z.
            List<Vector2d> points = boundaryLoop.Vertices.Select(vertexId => boundaryMesh.GetVertex(vertexId)).Select(v => new Vector2d(v.x, v.y)).ToList();
            if (points.Count < 3)
                continue;
            Polygon2d polygon = new Polygon2d(points);
            // Inflation failures are swallowed, leaving the polygon at its un-widened size.
            if (this.boundaryGap > 0.0)
            {
                try
                {
                    polygon = InflatePolygon(polygon, this.boundaryGap);
                }
                catch (Exception)
                {
                }
            }
            result.Add(new GeneralPolygon2d(polygon));
        }
        return result;
    }

    private List<GeneralPolygon2d> GetTopographyPolygons(Autodesk.Revit.DB.Architecture.TopographySurface topography)
    {
        // Reads the geometry with non-visible objects included and uses only its first Mesh; if
        // the element has no geometry or no mesh, the result is empty.
        Autodesk.Revit.DB.Mesh mesh = topography.get_Geometry(new Options()
        {
            ComputeReferences = true,
            IncludeNonVisibleObjects = true
        })?.OfType<Autodesk.Revit.DB.Mesh>().FirstOrDefault<Autodesk.Revit.DB.Mesh>();
        if (mesh == null)
            return new List<GeneralPolygon2d>();
        // Applying the identity transform yields a mesh with the same coordinates for the g3
        // conversion.
        Autodesk.Revit.DB.Mesh transformedMesh = mesh.get_Transformed(Transform.Identity);
        DMesh3 boundaryMesh = RevitGeometryExtensions.ToDMesh(transformedMesh);
        if (boundaryMesh == null)
            return new List<GeneralPolygon2d>();
        List<GeneralPolygon2d> generalPolygon2dList = new List<GeneralPolygon2d>();
        foreach (EdgeLoop boundaryLoop in new MeshBoundaryLoops(boundaryMesh, true))
        {
            IEnumerable<Vector2d> source = boundaryLoop.Vertices.Select<int, Vector3d>((Func<int, Vector3d>)(vertexId => boundaryMesh.GetVertex(vertexId))).Select<Vector3d, Vector2d>((Func<Vector3d, Vector2d>)(v => new Vector2d(v.x, v.y)));
            // Boundary loops with fewer than three vertices are skipped.
            if (source.Count<Vector2d>() >= 3)
            {
                Polygon2d input = new Polygon2d(source);
                if (this.boundaryGap > 0.0)
                {
                    try
                    {
                        input = InflatePolygon(input, this.boundaryGap);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                // A polygon that GeneralPolygon2d rejects is skipped without stopping the
                // remaining loops.
                try
                {
                    GeneralPolygon2d generalPolygon2d = new GeneralPolygon2d(input);
                    generalPolygon2dList.Add(generalPolygon2d);
                }
                catch
                {
                }
            }
        }
        return generalPolygon2dList;
    }

    /// <summary>
    /// Uses the Finish boundary location. Each segment list becomes closed loops through
    /// CurveLoopBuilder.BuildLoops; a list that fails is skipped, and any other failure gives an
    /// empty result.
    /// </summary>
    private List<GeneralPolygon2d> GetSpatialPolygons(SpatialElement spatialElement)
    {
        try
        {
            List<CurveLoop> curveLoopList = new List<CurveLoop>();
            IList<IList<BoundarySegment>> boundarySegments = spatialElement.GetBoundarySegments(new SpatialElementBoundaryOptions()
            {
                StoreFreeBoundaryFaces = false,
                SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish
            });
            if (boundarySegments == null)
                return new List<GeneralPolygon2d>();
            foreach (IList<BoundarySegment> boundarySegment in (IEnumerable<IList<BoundarySegment>>)boundarySegments)
            {
                try
                {
                    // Only closed, non-null loops are kept from each segment list.
                    IEnumerable<CurveLoop> source = CurveLoopBuilder.BuildLoops((IList<Curve>)boundarySegment.Select<BoundarySegment, Curve>((Func<BoundarySegment, Curve>)(s => s.GetCurve())).ToList<Curve>(), false, null).Where<CurveLoop>((Func<CurveLoop, bool>)(loop => loop != null && !loop.IsOpen()));
                    curveLoopList.AddRange(source);
                }
                catch (Exception ex)
                {
                }
            }
            List<CurveLoop> list = curveLoopList.Where<CurveLoop>((Func<CurveLoop, bool>)(loop => loop != null && !loop.IsOpen())).ToList<CurveLoop>();
            // Polygons here are not inflated; the gap is applied later by OffsetLoop.
            return CollectionChecks.HasItems<CurveLoop>((IList<CurveLoop>)list) ? list.Select<CurveLoop, GeneralPolygon2d>(new Func<CurveLoop, GeneralPolygon2d>(this.ToSpatialPolygon)).Where<GeneralPolygon2d>((Func<GeneralPolygon2d, bool>)(gp => gp != null)).ToList<GeneralPolygon2d>() : new List<GeneralPolygon2d>();
        }
        catch
        {
        }
        return new List<GeneralPolygon2d>();
    }

    /// <summary>
    /// Builds closed loops from all zone boundary curves in one BuildLoops call; a failure leaves
    /// the list empty and the method returns no polygons.
    /// </summary>
    private List<GeneralPolygon2d> GetZonePolygons(Autodesk.Revit.DB.Mechanical.Zone zone)
    {
        try
        {
            List<CurveLoop> curveLoopList = new List<CurveLoop>();
            try
            {
                IEnumerable<CurveLoop> source = CurveLoopBuilder.BuildLoops((IList<Curve>)zone.Boundary.Cast<Curve>().ToList<Curve>(), false, null).Where<CurveLoop>((Func<CurveLoop, bool>)(loop => loop != null && !loop.IsOpen()));
                curveLoopList.AddRange(source);
            }
            catch (Exception ex)
            {
            }
            List<CurveLoop> list = curveLoopList.Where<CurveLoop>((Func<CurveLoop, bool>)(loop => loop != null && !loop.IsOpen())).ToList<CurveLoop>();
            return CollectionChecks.HasItems<CurveLoop>((IList<CurveLoop>)list) ? list.Select<CurveLoop, GeneralPolygon2d>(new Func<CurveLoop, GeneralPolygon2d>(this.ToZonePolygon)).Where<GeneralPolygon2d>((Func<GeneralPolygon2d, bool>)(gp => gp != null)).ToList<GeneralPolygon2d>() : new List<GeneralPolygon2d>();
        }
        catch
        {
        }
        return new List<GeneralPolygon2d>();
    }

    /// <summary>
    /// Walks the loop in order, turning each run of line segments into arcs and copying non-line
    /// curves as they are. The pieces are then trimmed where neighbours cross, collinear lines
    /// merged, and rejoined into a loop.
    /// </summary>
    private CurveLoop BuildStyledLoop(CurveLoop loop, SoftscapeArea.Entities.Groups.BoundaryStyleType style)
    {
        CurveLoop result = new CurveLoop();
        // With waveRadius 1 a run must reach 0.5 before a sharp corner can end it, so short edges
        // are absorbed into the neighbouring run.
        double minRunLength = this.waveRadius * 0.5;
        List<Curve> boundarySegmentList = loop.ToList<Curve>();
        List<Curve> styledCurves = new List<Curve>();
        List<Curve> sourceCurves = boundarySegmentList;
        int startIndex = 0;
        while (startIndex < sourceCurves.Count)
        {
            List<Line> lines = new List<Line>();
            double runLength = 0.0;
            int endIndex;
            for (endIndex = startIndex; endIndex < sourceCurves.Count; ++endIndex)
            {
                // A non-line curve ends the run and is copied unchanged in the branch below.
                if (!(sourceCurves[endIndex] is Line line))
                    break;
                if (lines.Count == 0)
                {
                    lines.Add(line);
                    runLength += line.Length;
                }
                else
                {
                    // A line joins the run if its direction is within 0.5 of the previous line's
                    // or the run is still shorter than minRunLength; otherwise a new run starts.
                    if (!(lines.Last<Line>().Direction.IsAlmostEqualTo(line.Direction, 0.5) | (runLength < minRunLength)))
                        break;
                    lines.Add(line);
                    runLength += line.Length;
                }
            }
            // When the loop starts at a non-line curve, lines is empty and that curve is passed
            // through, moving on one index.
            if (lines.Count > 0)
            {
                styledCurves.AddRange((IEnumerable<Curve>)this.BuildArcs(lines, this.waveRadius, loop, style));
                startIndex = endIndex;
            }
            else
            {
                styledCurves.Add(sourceCurves[startIndex]);
                ++startIndex;
            }
        }
        if (styledCurves.Count > 0)
        {
            // Trimming runs before merging so that arcs from adjacent runs that overlap at corners
            // are cut back to their crossing point first.
            List<Curve> trimmedCurves = this.TrimIntersections(styledCurves);
            List<Curve> mergedCurves = this.MergeCollinearLines(trimmedCurves);
            if (mergedCurves.Count > 0)
            {
                try
                {
                    result = CurveLoop.Create((IList<Curve>)mergedCurves);
                }
                catch (Autodesk.Revit.Exceptions.ArgumentException ex)
                {
                    // If the cleaned curves cannot form a loop, the untrimmed styled curves are
                    // tried; if that also fails, an empty loop is returned.
                    try
                    {
                        result = CurveLoop.Create((IList<Curve>)styledCurves);
                    }
                    catch
                    {
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Splits the run's total length into arcCount equal chords separated by short straight gaps
    /// and bulges each chord into an arc toward the loop's side. A run that is too short, or that
    /// the gaps cannot fit in, is returned as its original lines.
    /// </summary>
    private List<Curve> BuildArcs(
      List<Line> lines,
      double radius,
      CurveLoop loop,
      SoftscapeArea.Entities.Groups.BoundaryStyleType style)
    {
        if (!CollectionChecks.HasItems<Line>((IList<Line>)lines))
            return new List<Curve>();
        double totalLength = lines.Sum<Line>((Func<Line, double>)(l => l.Length));
        if (totalLength < 1E-06)
            return lines.Cast<Curve>().ToList<Curve>();
        // Gaps are 3.33 percent of the radius, so radius 1 gives gaps of 0.0333.
        double gapLength = radius * 0.0333;
        // Aims for chords about one diameter long: a run of 5 with radius 1 gives ceil(2.5) = 3
        // arcs and 2 gaps.
        int arcCount = (int)Math.Ceiling(totalLength / (2.0 * radius));
        if (arcCount < 1)
            arcCount = 1;
        int gapCount = arcCount - 1;
        if (gapCount < 0)
            gapCount = 0;
        double gapsLength = gapCount * gapLength;
        // Removes arcs, and with them gaps, until the gaps fit inside the run; if even one arc
        // does not fit, the straight lines are kept.
        if (gapsLength >= totalLength)
        {
            for (; gapsLength >= totalLength && arcCount > 1; gapsLength = gapCount * gapLength)
            {
                --arcCount;
                gapCount = arcCount - 1;
            }
            if (gapsLength >= totalLength)
                return lines.Cast<Curve>().ToList<Curve>();
        }
        // Continuing the example: (5 - 0.0666) / 3 gives chords of about 1.6445 and a half chord
        // of about 0.822, which is within the radius, so the loop below does not run.
        double chordLength = (totalLength - gapsLength) / arcCount;
        double halfChord = chordLength / 2.0;
        // Adds arcs while a half chord exceeds the radius, since a three-point arc through points
        // spaced by more than a diameter would need a larger radius; it stops if the gaps outgrow
        // the run.
        while (halfChord > radius + 0.001)
        {
            ++arcCount;
            gapCount = arcCount - 1;
            gapsLength = gapCount * gapLength;
            if (gapsLength >= totalLength)
                break;
            chordLength = (totalLength - gapsLength) / arcCount;
            halfChord = chordLength / 2.0;
        }
        List<Curve> curveList = new List<Curve>();
        // Loop orientation decides which side of each chord is outward.
        bool isCounterclockwise = loop.IsCounterclockwise(XYZ.BasisZ);
        double distance = 0.0;
        for (int index = 0; index < arcCount; ++index)
        {
            XYZ arcStart = this.PointAtDistance(lines, distance);
            distance += chordLength;
            XYZ arcEnd = this.PointAtDistance(lines, distance);
            if (arcStart != null && arcEnd != null && !arcStart.IsAlmostEqualTo(arcEnd))
            {
                XYZ middle = (arcStart + arcEnd) / 2.0;
                XYZ direction = (arcEnd - arcStart).Normalize();
                // Each arc's middle point lies 0.6 of the half chord off the chord midpoint, about
                // 0.493 in the example; ReverseCloud flips it to the other side.
                XYZ sideNormal = this.GetSideNormal(direction, XYZ.BasisZ, isCounterclockwise);
                int side = style == SoftscapeArea.Entities.Groups.BoundaryStyleType.ReverseCloud ? -1 : 1;
                XYZ arcPoint = middle + side * 0.6 * halfChord * sideNormal;
                try
                {
                    // If Revit rejects the three points as an arc, the chord is kept as a straight
                    // line.
                    curveList.Add((Curve)Arc.Create(arcStart, arcEnd, arcPoint));
                }
                catch
                {
                    curveList.Add((Curve)Line.CreateBound(arcStart, arcEnd));
                }
                // No gap follows the last arc; the trailing segment is handled after the loop.
                if (index < arcCount - 1)
                {
                    XYZ gapStart = arcEnd;
                    distance += gapLength;
                    XYZ gapEnd = this.PointAtDistance(lines, distance);
                    if (gapStart != null && gapEnd != null && !gapStart.IsAlmostEqualTo(gapEnd))
                        curveList.Add((Curve)Line.CreateBound(gapStart, gapEnd));
                }
            }
        }
        // Rounding can leave the last arc short of the run's end, so a closing line joins it to
        // the last line's end point.
        if (curveList.Count > 0)
        {
            XYZ lastPoint = curveList.Last<Curve>().GetEndPoint(1);
            XYZ endPoint = lines.Last<Line>().GetEndPoint(1);
            if (!lastPoint.IsAlmostEqualTo(endPoint))
                curveList.Add((Curve)Line.CreateBound(lastPoint, endPoint));
        }
        return curveList;
    }

    /// <summary>
    /// Walks the lines, adding up lengths, and returns the point at the given distance along the
    /// first line that reaches it. Distances past the end clamp to the last line's end point; an
    /// empty list gives null.
    /// </summary>
    private XYZ PointAtDistance(List<Line> lines, double distance)
    {
        double traveled = 0.0;
        foreach (Line line in lines)
        {
            double length = line.Length;
            if (traveled + length >= distance)
            {
                double remaining = distance - traveled;
                XYZ direction = (line.GetEndPoint(1) - line.GetEndPoint(0)).Normalize();
                XYZ point = line.GetEndPoint(0) + direction * remaining;
                return point;
            }
            traveled += length;
        }
        return lines.LastOrDefault<Line>()?.GetEndPoint(1);
    }

    /// <summary>
    /// direction × Z points to the right of travel, e.g. +X gives -Y. For a counterclockwise loop
    /// in XY that is outward; for a clockwise loop the vector is negated, which again points
    /// outward.
    /// </summary>
    private XYZ GetSideNormal(XYZ direction, XYZ up, bool isCounterclockwise)
    {
        XYZ xyz = direction.CrossProduct(up);
        return !isCounterclockwise ? -xyz : xyz;
    }

    /// <summary>
    /// Works on clones so the caller's curves are not changed. Each adjacent pair, including last
    /// with first, is cut back to its first crossing other than the shared end, for up to three
    /// passes; the curves are then rejoined with bridging lines.
    /// </summary>
    private List<Curve> TrimIntersections(List<Curve> curves)
    {
        if (curves == null || curves.Count < 2)
            return curves;
        // MakeBound below changes curves in place, so each one is cloned first.
        List<Curve> list = curves.Select<Curve, Curve>((Func<Curve, Curve>)(c => (Curve)c.Clone())).ToList<Curve>();
        // A pass that changes nothing ends the loop early; at most three passes are made.
        for (int pass = 0; pass < 3; ++pass)
        {
            bool changed = false;
            for (int index = 0; index < list.Count; ++index)
            {
                Curve current = list[index];
                Curve next = list[(index + 1) % list.Count];
                List<XYZ> source = CurveIntersectionHelper.IntersectionPoints(current, next);
                XYZ currentEnd = current.GetEndPoint(1);
                XYZ intersection = (XYZ)null;
                // A crossing at the current curve's own end point is the normal joint and is
                // skipped.
                foreach (XYZ point in source)
                {
                    if (point.DistanceTo(currentEnd) > 1E-06)
                    {
                        intersection = point;
                        break;
                    }
                }
                if (intersection != null)
                {
                    try
                    {
                        double currentParameter = current.Project(intersection).Parameter;
                        // Shortens the current curve to end at the crossing only when the crossing
                        // lies strictly inside its range.
                        if (currentParameter > current.GetEndParameter(0) + 1E-09 && currentParameter < current.GetEndParameter(1))
                        {
                            current.MakeBound(current.GetEndParameter(0), currentParameter);
                            changed = true;
                        }
                        double nextParameter = next.Project(intersection).Parameter;
                        // Moves the next curve's start up to the crossing only when the crossing
                        // lies strictly inside its range.
                        if (nextParameter > next.GetEndParameter(0) && nextParameter < next.GetEndParameter(1) - 1E-09)
                        {
                            next.MakeBound(nextParameter, next.GetEndParameter(1));
                            changed = true;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            if (!changed)
                break;
        }
        // Curves shorter than the tolerance are dropped, but the bridge check still runs from each
        // of them, so the chain stays connected.
        List<Curve> curveList = new List<Curve>();
        for (int index = 0; index < list.Count; ++index)
        {
            Curve curve = list[index];
            if (curve.Length >= AppConfig.DefaultTolerance)
                curveList.Add(curve);
            Curve c = list[(index + 1) % list.Count];
            XYZ endPoint1 = curve.GetEndPoint(1);
            XYZ endPoint2 = c.GetEndPoint(0);
            // Joins each end to the next curve's start with a straight line when trimming left
            // them apart.
            if (!endPoint1.IsAlmostEqualTo(endPoint2))
            {
                Line line = Line.CreateBound(endPoint1, endPoint2);
                if (line.Length > 1E-09)
                    curveList.Add((Curve)line);
            }
        }
        return curveList;
    }

    /// <summary>
    /// Replaces each run of consecutive lines that are parallel or antiparallel, within 0.1, to the
    /// run's first line with one line from the first start to the last end. Runs do not wrap from
    /// the last curve to the first; fewer than two curves are returned as given.
    /// </summary>
    private List<Curve> MergeCollinearLines(List<Curve> curves)
    {
        if (curves == null || curves.Count < 2)
            return curves;
        List<Curve> curveList = new List<Curve>();
        int startIndex = 0;
        while (startIndex < curves.Count)
        {
            Curve curve = curves[startIndex];
            if (curve is Line firstLine && firstLine.Length > 1E-09)
            {
                List<Line> lineList = new List<Line>()
      {
        firstLine
      };
                int endIndex;
                for (endIndex = startIndex + 1; endIndex < curves.Count; ++endIndex)
                {
                    // The run stops at a non-line, a line of almost zero length, or a line turned
                    // away from the first line; e.g. (0,0)-(1,0) then (1,0)-(3,0) merge into
                    // (0,0)-(3,0).
                    if (!(curves[endIndex] is Line nextLine) || !(nextLine.Length > 1E-09) || !firstLine.Direction.IsAlmostEqualTo(nextLine.Direction, 0.1) && !firstLine.Direction.IsAlmostEqualTo(-nextLine.Direction, 0.1))
                        break;
                    lineList.Add(nextLine);
                }
                // A run of one line keeps the original line object.
                if (lineList.Count > 1)
                {
                    XYZ endPoint1 = ((Curve)lineList.First<Line>()).GetEndPoint(0);
                    XYZ endPoint2 = ((Curve)lineList.Last<Line>()).GetEndPoint(1);
                    curveList.Add((Curve)Line.CreateBound(endPoint1, endPoint2));
                }
                else
                    curveList.Add((Curve)firstLine);
                startIndex = endIndex;
            }
            else
            {
                // A curve that starts no run, such as an arc, is kept unless its length is almost
                // zero, which also drops zero-length lines.
                if (curve.Length > 1E-09)
                    curveList.Add(curve);
                ++startIndex;
            }
        }
        return curveList;
    }

    /// <summary>
    /// Spatial loops are converted without inflating by the gap.
    /// </summary>
    private GeneralPolygon2d ToSpatialPolygon(CurveLoop loop)
    {
        return this.ToGeneralPolygon(loop, false);
    }

    /// <summary>
    /// Zone loops are converted without inflating by the gap.
    /// </summary>
    private GeneralPolygon2d ToZonePolygon(CurveLoop loop)
    {
        return this.ToGeneralPolygon(loop, false);
    }
}
