/*
 * Turns a Revit element into a set of 2D polygons, optionally shrunk inward by a fixed offset,
 * keyed by the element's stable reference string. ExtractPolygons first tries polygons stored in
 * the element's own data through ExtractPolygonsPathCounters. If that result fails
 * IsInfoCollectionRevitCategory, it falls back to reading geometry, with one GetPolygonsSurface
 * overload for each element kind. All paths produce g3 polygons from point lists and share
 * ReductionPathPolygon for the inward offset. The transform given to the constructor is applied
 * only where the geometry is read from DirectShape faces or topography meshes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using g3;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ElementPolygonizer
{
    private Document doc;
    private Transform trs;
    /// <summary>
    /// Inward shrink distance in model units. Zero or negative disables reduction everywhere,
    /// because every caller tests offset &gt; 0 first.
    /// </summary>
    private double offset = 0;

    public ElementPolygonizer(Document doc, Transform trs, double offset = 0)
    {
        this.doc = doc;
        this.offset = offset;
        // A null transform becomes Identity, so later calls to trs never have to check for null.
        this.trs = trs ?? Transform.Identity;
    }

    /// <summary>
    ///     Извлечение полигонов, ссылки на элемент
    /// </summary>
    /// <param name="ele"></param>
    /// <returns></returns>
    public NamedPolygonSet ExtractPolygons(Element ele)
    {
        // Null elements and deleted or invalid elements both yield null, because the
        // null-conditional gives null and null != true.
        if (ele?.IsValidObject != true)
        {
            return null;
        }

        try
        {
            List<GeneralPolygon2d> polygonsSurface = new List<GeneralPolygon2d>();

            polygonsSurface = ExtractPolygonsPathCounters(ele);

            // The geometry fallback runs only when the stored-data result is rejected. Elements
            // that match none of the type checks below keep that rejected list, which the next
            // test turns into a null return.
            if (!polygonsSurface.IsInfoCollectionRevitCategory())
            {
                // A DirectShape is not a HostObject, so it is sent to the generic overload
                // GetPolygonsSurface(Element) in the same branch as host objects.
                HostObject fl = ele as HostObject;
                if (fl != null || ele is DirectShape)
                {
                    polygonsSurface = GetPolygonsSurface(ele);
                }
                else
                {
                    Autodesk.Revit.DB.Architecture.TopographySurface topo = ele as Autodesk.Revit.DB.Architecture.TopographySurface;
                    if (topo != null)
                    {
                        polygonsSurface = GetPolygonsSurface(topo);
                    }
                    else
                    {
                        SpatialElement spElem = ele as SpatialElement;
                        if (spElem != null)
                        {
                            polygonsSurface = GetPolygonsSurface(spElem);
                        }
                        else
                        {
                            Autodesk.Revit.DB.Mechanical.Zone zone = ele as Autodesk.Revit.DB.Mechanical.Zone;
                            if (zone != null)
                            {
                                polygonsSurface = GetPolygonsSurface(zone);
                            }
                        }
                    }
                }
            }

            if (!polygonsSurface.IsInfoCollectionRevitCategory())
            {
                return null;
            }
            // The key is the reference's stable string, not the ElementId. Any exception here or
            // above is swallowed and ends in a null return.
            string elementId = new Reference(ele).ConvertToStableRepresentation(doc);

            if (!string.IsNullOrWhiteSpace(elementId))
            {
                return new NamedPolygonSet(elementId, polygonsSurface);
            }
        }
        catch (Exception)
        {
        }

        return null;
    }

    /// <summary>
    /// Reads only the first Solid of the shape and only that solid's first face. Every other
    /// element type reaching this overload returns an empty list.
    /// </summary>
    private List<GeneralPolygon2d> GetPolygonsSurface(Element ele)
    {
        List<GeneralPolygon2d> polygonsSurface = new List<GeneralPolygon2d>();

        DirectShape directShape = ele as DirectShape;
        if (directShape is not null)
        {
            Solid solid = directShape.get_Geometry(new Options()
            { ComputeReferences = true, IncludeNonVisibleObjects = true })?
                .OfType<Solid>()?
                .FirstOrDefault();

            if (solid != null)
            {
                Face fc = solid.Faces.Cast<Face>()?.FirstOrDefault();
                if (fc == null)
                {
                    return new List<GeneralPolygon2d>();
                }

                // Edge loops are moved by the constructor transform before sorting. SortCurveLoops
                // groups them into outer loops, each followed by the inner loops it contains.
                List<CurveLoop> curves = fc
                    .GetEdgesAsCurveLoops()?
                    .Select(TransformCurveLoopTrs)
                    .ToList();

                if (!curves.IsInfoCollectionRevitCategory())
                {
                    return new List<GeneralPolygon2d>();
                }

                IList<IList<CurveLoop>> clds = ExporterIFCUtils.SortCurveLoops(curves);
                foreach (var item in clds)
                {
                    GeneralPolygon2d gp = null;
                    try
                    {
                        // The first loop of each group is the outer boundary. Fewer than 3 points
                        // after removing short segments cannot form a polygon, so the whole group
                        // is skipped.
                        List<XYZ> hh = item.FirstOrDefault().SelectMany(x => x.Points()).RemoveShortSegments(UnitConstants.Tolerance);
                        if (hh.Count < 3)
                        {
                            continue;
                        }
                        Polygon2d p = new Polygon2d(hh.Select(x => x.ToVector2d()));

                        // Only the outer boundary is shrunk; the holes added below keep their
                        // original size.
                        if (offset > 0)
                        {
                            try
                            {
                                p = ReductionPathPolygon(p);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        gp = new GeneralPolygon2d(p);
                    }
                    catch (Exception)
                    {
                    }

                    if (gp != null)
                    {
                        // Loops from index 1 onward are holes. AddHole checks containment but not
                        // orientation, so a hole that fails the check throws and is dropped by the
                        // catch while the outer polygon survives.
                        for (int j = 1; j < item.Count; j++)
                        {
                            try
                            {
                                List<XYZ> h = item[j].SelectMany(x => x.Points()).RemoveShortSegments(UnitConstants.Tolerance);
                                if (h.Count < 3)
                                {
                                    continue;
                                }
                                Polygon2d p2 = new Polygon2d(h.Select(x => x.ToVector2d()));
                                gp?.AddHole(p2, true, false);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    if (gp != null)
                    {
                        polygonsSurface.Add(gp);
                    }
                }
            }
        }



        return polygonsSurface;
    }

    /// <summary>
    ///     Извлечение полигонов в координатах вида в котором расположен элемент
    /// </summary>
    ///
    /// <param name="ele"></param>
    /// <returns></returns>
    private List<GeneralPolygon2d> ExtractPolygonsPathCounters(Element ele)
    {
        if (ele?.IsValidObject != true)
        {
            return new List<GeneralPolygon2d>();
        }
        List<GeneralPolygon2d> polygons = new List<GeneralPolygon2d>();

        try
        {
            // Succeeds only when the element carries ScatterSettings under the legacy key;
            // otherwise the empty list is returned. Points come straight from the stored data and
            // the constructor transform is not applied.
            if (ElementDataHelper.TryReadElementData(ele, PlacementSettingsStore.LegacyFlagKey,
                                                             out string typeName,
                                                             out ScatterSettings foc))
            {
                // Each geometry root becomes one outer polygon, and its direct Children become
                // holes. Deeper levels of the tree are not read.
                foreach (var tree in foc.GeometryRoots)
                {
                    Polygon2d p = new Polygon2d(tree.Points.Select(y => y.ToVector2d()));

                    if (offset > 0)
                    {
                        try
                        {
                            p = ReductionPathPolygon(p);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    GeneralPolygon2d gp = new GeneralPolygon2d(p);

                    foreach (var item in tree.Children)
                    {
                        try
                        {
                            Polygon2d v = new Polygon2d(item.Points.Select(y => y.ToVector2d()));
                            gp.AddHole(v, true, false);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    try
                    {
                        // When a reference point is stored, every vertex is shifted by the
                        // translation-only transform built from the host's sketch line. If that
                        // step fails, the untransformed polygon is still added.
                        if (foc.ForTransformPoint != null)
                        {
                            var trs = GetTransformIntersectFloor(doc, ele, foc);
                            gp.Transform(x =>
                            {
                                var y = trs.OfPoint(new XYZ(x.x, x.y, 0));
                                return new Vector2d(y.X, y.Y);
                            });
                        }
                    }
                    catch (Exception)
                    {
                    }

                    polygons.Add(gp);
                }
            }
        }
        catch (Exception)
        {
        }

        return polygons;
    }

    /// <summary>
    /// Смещение от точки для трансформации до середины зависимой линии эскиза
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="host"></param>
    /// <param name="foc"></param>
    /// <returns>Трансформацию со смещением или единичную, если линия не найдена</returns>
    private static Transform GetTransformIntersectFloor(Document doc, Element host, ScatterSettings foc)
    {
        // Starts as identity, so with no point or no sketch line the polygons stay unchanged.
        Transform trs = Transform.Identity;

        if (foc.ForTransformPoint != null)
        {
            List<ElementId> elids = host.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_SketchLines)).ToList();

            // Only the first dependent sketch line is used.
            if (elids.IsInfoCollectionRevitCategory())
            {
                CurveElement ll = doc.GetElement(elids.First()) as CurveElement;
                if (ll != null)
                {
                    var curve = ll.GeometryCurve;
                    // Normalized parameter 0.5 is the curve's parameter midpoint. Example:
                    // midpoint (10,4,0) minus ForTransformPoint (2,1,0) gives origin (8,3,0), so a
                    // stored vertex (0,0) lands at (8,3).
                    XYZ r = curve.Evaluate(.5, true);
                    var r1 = r - new XYZ(foc.ForTransformPoint.X, foc.ForTransformPoint.Y, foc.ForTransformPoint.Z);
                    trs.Origin = r1;
                }
            }
        }

        return trs;
    }

    /// <summary>
    /// Returns null rather than throwing when the loop is null, has fewer than 3 distinct points,
    /// or conversion fails. Callers filter these nulls out.
    /// </summary>
    private GeneralPolygon2d GetGeneralPolygonFromCurveLoop(CurveLoop curveLoop, bool reduction)
    {
        if (curveLoop == null)
        {
            return null;
        }
        try
        {
            List<XYZ> points = curveLoop.SelectMany(x => x.Points()).RemoveShortSegments(UnitConstants.Tolerance);
            if (points.Count >= 3)
            {
                Polygon2d polygon = new Polygon2d(points.Select(x => x.ToVector2d()));

                // The reduction flag lets a caller skip shrinking even when offset is positive,
                // but both callers in this class pass true.
                if (reduction && offset > 0)
                {
                    try
                    {
                        polygon = ReductionPathPolygon(polygon);
                    }
                    catch (Exception)
                    {
                    }
                }
                return new GeneralPolygon2d(polygon);
            }
        }
        catch
        {
        }
        return null;
    }

    /// <summary>
    ///     Уменьшение размера полигона на величину смещения
    /// </summary>
    /// <param name="polygon"></param>
    /// <returns></returns>
    private Polygon2d ReductionPathPolygon(Polygon2d polygon)
    {
        // The vertices are copied into a Clipper path and inflated by the negated offset. With
        // offset 0.5 the call is InflatePath(subj, -0.5), which moves the outline inward.
        try
        {
            Clipper2Lib.PathD subj = new Clipper2Lib.PathD(polygon.Vertices.Select(x => new Clipper2Lib.PointD(x.x, x.y)).ToArray());
            Clipper2Lib.PathD r = GeometryHelpers.InflatePath(subj, -offset);
            // Only the first vertex sequence the helper returns is kept. If the polygon collapses
            // or the conversion throws, the catch returns the unshrunk input instead.
            Polygon2d d = new Polygon2d(r.Select(x => new Vector2d(x.x, x.y)));
            return d;
        }
        catch (Exception)
        {
            return polygon;
        }
    }

    private List<GeneralPolygon2d> GetPolygonsSurface(Autodesk.Revit.DB.Architecture.TopographySurface asurface)
    {
        // Only the first Mesh in the topography geometry is used. It is transformed by trs before
        // conversion, so the resulting loops are in the target coordinates.
        Autodesk.Revit.DB.Mesh mesh = asurface
            .get_Geometry(new Autodesk.Revit.DB.Options()
            { ComputeReferences = true, IncludeNonVisibleObjects = true })?
            .OfType<Autodesk.Revit.DB.Mesh>()?
            .FirstOrDefault();

        if (mesh == null)
        {
            return new List<GeneralPolygon2d>();
        }

        mesh = mesh.get_Transformed(trs);
        var dmesh = mesh.ToDMesh();

        if (dmesh == null)
        {
            return new List<GeneralPolygon2d>();
        }

        List<GeneralPolygon2d> polygons = new List<GeneralPolygon2d>();

        // Each open boundary loop of the mesh becomes a separate outer polygon with no holes.
        // Loops with fewer than 3 vertices are skipped.
        MeshBoundaryLoops result = new MeshBoundaryLoops(dmesh);
        foreach (var item in result)
        {
            // The sequence is lazy, so Count() and the Polygon2d constructor each walk the
            // vertices again.
            IEnumerable<Vector2d> ppp = item.Vertices.Select(dmesh.GetVertex).Select(y => y.ToVector2d());
            if (ppp.Count() < 3)
            {
                continue;
            }
            Polygon2d t = new Polygon2d(ppp);

            if (offset > 0)
            {
                try
                {
                    t = ReductionPathPolygon(t);
                }
                catch (Exception)
                {
                }
            }
            try
            {
                polygons.Add(new GeneralPolygon2d(t));
            }
            catch
            {
            }
        }

        return polygons;
    }

    private List<GeneralPolygon2d> GetPolygonsSurface(SpatialElement room)
    {
        try
        {
            // Boundaries are taken at wall finish faces, with free boundary faces left out.
            var spoptions = new SpatialElementBoundaryOptions() { StoreFreeBoundaryFaces = false, SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish };

            IList<IList<BoundarySegment>> spBoundaries = room.GetBoundarySegments(spoptions);

            List<CurveLoop> currentLoops = new List<CurveLoop>();

            // Each boundary list is rebuilt into loops on its own. A list that fails to build is
            // skipped and does not stop the others.
            foreach (var item in spBoundaries)
            {
                try
                {
                    List<Curve> crvs = (from brep in item select brep.GetCurve()).ToList();
                    var tasj = CurveLoopBuilder.BuildCurveLoops(crvs, false, null);
                    var rrr = tasj.Where(x => x != null);
                    currentLoops.AddRange(rrr);
                }
                catch (Exception)
                {
                }
            }

            var items = currentLoops.Where(x => x != null).ToList();

            if (!items.IsInfoCollectionRevitCategory())
            {
                return new List<GeneralPolygon2d>();
            }

            // Every loop, including inner ones, becomes its own polygon with no holes, and each
            // one is shrunk by offset.
            return items.Select(x => GetGeneralPolygonFromCurveLoop(x, true)).Where(x => x != null).ToList();
        }
        catch
        {
            return new List<GeneralPolygon2d>();
        }
    }

    private List<GeneralPolygon2d> GetPolygonsSurface(Autodesk.Revit.DB.Mechanical.Zone zone)
    {
        try
        {
            List<CurveLoop> currentLoops = new List<CurveLoop>();

            try
            {
                // Uses the zone's Boundary curves as one combined set. If building the loops
                // fails, the list stays empty and the method returns an empty result.
                var crvs = zone.Boundary.Cast<Curve>().ToList();
                var loops = CurveLoopBuilder.BuildCurveLoops(crvs, false, null);
                var items = loops.Where(x => x != null);
                currentLoops.AddRange(items);
            }
            catch (Exception)
            {
            }

            List<CurveLoop> cls = currentLoops.Where(x => x != null).ToList();

            if (!cls.IsInfoCollectionRevitCategory())
            {
                return new List<GeneralPolygon2d>();
            }

            // Uses the one-argument overload as a method group, which applies reduction the same
            // way the room path does.
            return cls.Select(GetGeneralPolygonFromCurveLoop).Where(x => x != null).ToList();
        }
        catch
        {
            return new List<GeneralPolygon2d>();
        }
    }

    private CurveLoop TransformCurveLoopTrs(CurveLoop curveLoops)
    {
        // Returns a new transformed loop. Used as a Select projection for DirectShape face edges.
        return CurveLoop.CreateViaTransform(curveLoops, trs);
    }

    /// <summary>
    /// Lets Select use a single-argument method group with reduction always enabled.
    /// </summary>
    private GeneralPolygon2d GetGeneralPolygonFromCurveLoop(CurveLoop curveLoop)
    {
        return GetGeneralPolygonFromCurveLoop(curveLoop, true);
    }
}
