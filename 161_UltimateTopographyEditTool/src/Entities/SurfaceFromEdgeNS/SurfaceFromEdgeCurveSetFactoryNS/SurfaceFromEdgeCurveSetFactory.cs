/*
 * Turns a Revit element into a list of curve sets. Floors, ceilings and roofs that are not
 * toposolids give the outline edges of their top and bottom faces. A curve element gives the chain
 * of curve elements joined to it end to end. Any other element gives the curves found by walking
 * its geometry recursively; these are deduplicated, grouped by the injected curve set collector
 * under a set type chosen from the element, and followed by contour curve sets built with the flag
 * true. Mesh triangles are reduced to their unrepeated edges, and polylines are split into
 * segments between distinct points.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.Compareres;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeCurveSetCollectorNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeEdgeCollectorNS;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeCurveSetFactoryNS
{
    internal class SurfaceFromEdgeCurveSetFactory : ISurfaceFromEdgeCurveSetFactory
    {
        /// <summary>
        /// Groups loose curves into lists, one per set; every path except the curve element chain
        /// goes through it.
        /// </summary>
        private ISurfaceFromEdgeCurveSetCollector _curveSetCollector;
        /// <summary>
        /// Classifies the incoming element; it chooses the branch in Get and tests joined
        /// neighbours in FindChainedCurveElements.
        /// </summary>
        private readonly IFiltersFactory _filtersFactory;

        public SurfaceFromEdgeCurveSetFactory(
            ISurfaceFromEdgeCurveSetCollector curveSetCollector,
            IFiltersFactory filtersFactory
        )
        {
            _curveSetCollector = curveSetCollector;
            _filtersFactory = filtersFactory;
        }

        /// <summary>
        /// The branches are tried in order and the first match returns, so a host object never
        /// reaches the geometry walk and never gets contour sets appended.
        /// </summary>
        public IList<CurveSet> Get(Element elem)
        {
            if (_filtersFactory.IsFloorOrCeilingOrRoofButNotToposolid(elem))
            {
                return CollectCurvesForHostObject(elem as HostObject);
            }

            if (_filtersFactory.CurveElementFilter().PassesFilter(elem))
            {
                return CollectCurvesForCurveElements(elem as CurveElement);
            }

            var curves = GetCurvesFromGeometry(elem);
            // Null entries are dropped before deduplication and grouping so the collector only
            // receives real curves.
            var validCurves = curves.Where(x => x != null).ToList();
            var distincCurves = DistCurves(validCurves);
            var curveSets = CollectCurveSet(elem, distincCurves);
            var result = curveSets
                .Select(s => new CurveSet(s))
                .ToList();
            var contourCurveSets = GetContourCurveSets(elem);
            // Contour sets come after the outline sets, so callers can tell them apart by position
            // as well as by the flag passed to CurveSet.
            return result.Concat(contourCurveSets).ToList();
        }

        /// <summary>
        /// Runs contour curves through the same dedupe and grouping as Get, but wraps each group
        /// with the flag true; elements that are neither Toposolid nor TopographySurface yield an
        /// empty list.
        /// </summary>
        public IList<CurveSet> GetContourCurveSets(Element elem)
        {
            var curves = GetContourCurves(elem).ToList();
            var distincCurves = DistCurves(curves);
            var curveSets = CollectCurveSet(elem, distincCurves);
            return curveSets
                .Select(x => new CurveSet(x, true))
                .ToList();
        }

        private IList<Curve> GetContourCurves(Element elem)
        {
            if (elem is Toposolid toposolid)
            {
                return GetContourCurvesForToposolid(toposolid);
            }

            // Geometry is read with default options before the type check, so it is also fetched
            // for elements that end up returning the empty list.
            var geometry = elem.get_Geometry(new Options());
            if (elem is TopographySurface)
            {
                // Only PolyLine objects count as contours here; the surface's Mesh objects are
                // read separately by GetCurvesFromGeometry, so the two paths do not overlap.
                return geometry
                    .Where(x => x is PolyLine)
                    .SelectMany((x) => CollectCurves(x))
                    .ToList();
            }

            return new List<Curve>();
        }

        /// <summary>
        /// Geometry is read for the active view of a UIDocument built on the element's document, so
        /// the result depends on which view is active when this runs.
        /// </summary>
        private IList<Curve> GetContourCurvesForToposolid(Toposolid toposolid)
        {
            var doc = toposolid.Document;
            var uiDoc = new UIDocument(doc);
            var activeView = uiDoc.ActiveView;
            var geometry = toposolid.get_Geometry(new Options { View = activeView});
            return geometry
                .Where(x => x is Line)
                .Where(x => IsVisibleActiveView(x, activeView))
                .SelectMany((x) => CollectCurves(x))
                .ToList();
        }

        /// <summary>
        /// Non-Line objects are reported visible; for a Line, visibility comes from the category of
        /// its graphics style being shown in the view.
        /// </summary>
        private bool IsVisibleActiveView(GeometryObject geometryObject, View activeView)
        {
            var pLine = geometryObject as Line;
            if (pLine == null)
            {
                return true;
            }

            var doc = activeView.Document;
            var curveStyle = doc.GetElement(pLine.GraphicsStyleId) as GraphicsStyle;
            var builtInCategory = curveStyle.GraphicsStyleCategory.BuiltInCategory;
            return !activeView.GetCategoryHidden(new ElementId(builtInCategory));
        }

        private IList<CurveSet> CollectCurvesForCurveElements(CurveElement elem)
        {
            // The chain always contains the starting element itself, so a lone curve element still
            // yields one set holding its own curve.
            var chain = FindChainedCurveElements(elem);
            var chainedCurveElems = chain
                .Select((s) => elem.Document.GetElement(s))
                .Where(x => x != null)
                .Where(x => x is CurveElement)
                .Cast<CurveElement>()
                .Select(s => s.GeometryCurve)
                .ToList();
            // All chained curves go into a single set with the flag false, without passing through
            // the curve set collector.
            return new List<CurveSet> {new CurveSet(chainedCurveElems.Select(s => new HighlightedCurve(s)).ToList(), false)};
        }
        
        /// <summary>
        /// Depth-first walk over curve elements joined at either end. Each element's id is added to
        /// the chain only after it is popped, and neighbours already in the chain are filtered out,
        /// so the walk stops once no new joined element remains.
        /// </summary>
        public IEnumerable<ElementId> FindChainedCurveElements(Element startElement)
        {
            var stack = new Stack<Element>(); 
            var chain = new HashSet<ElementId>();
            
            stack.Push(startElement);
            while (stack.Count > 0)
            {
                var currentElement = stack.Pop();
                var locationCurve = currentElement.Location as LocationCurve;
                
                // Closed or unbound curves, and elements without a location curve, are added to
                // the chain but their neighbours are not explored.
                if (locationCurve != null && 
                    locationCurve.Curve.IsBound && 
                    !locationCurve.Curve.IsClosed)
                {
                    // Both join ends, 0 and 1, are queried. Neighbours must pass the same curve
                    // element filter and have a location curve; the endpoint check below then
                    // drops elements that are reported at a join but do not touch this curve.
                    var connectedCurves = Enumerable.Range(0, 2)
                        .SelectMany(x => locationCurve.get_ElementsAtJoin(x).Cast<Element>())
                        .Where(x => !chain.Contains(x.Id))
                        .Where(_filtersFactory.CurveElementFilter().PassesFilter)
                        .Where(x => x.Location is LocationCurve);
                    
                    foreach (var connectedCurve in connectedCurves.Where(x => AreConnectedLocationCurves(x.Location as LocationCurve, locationCurve)))
                    {
                        stack.Push(connectedCurve);
                    }
                }
                
                chain.Add(currentElement.Id);
            }
            
            return chain; 
        }
        
        /// <summary>
        /// True when any of the four endpoint pairings are closer than 0.01. Example: an end at
        /// (10,0,0) and a start at (10,0.005,0) are 0.005 apart, so the curves count as connected.
        /// </summary>
        private bool AreConnectedLocationCurves(LocationCurve argLocation, LocationCurve locationCurve)
        {
            var firstPoints = Enumerable.Range(0, 2).Select(argLocation.Curve.GetEndPoint).ToList();
            var secondPoints =Enumerable.Range(0, 2).Select(locationCurve.Curve.GetEndPoint).ToList();
            
            return firstPoints.Any(s => secondPoints.Any(x => x.DistanceTo(s) < 0.01));
        }

        /// <summary>
        /// Top and bottom faces are handled separately and their outline edges concatenated, then
        /// grouped with the Default set type whatever the host's kind.
        /// </summary>
        private IList<CurveSet> CollectCurvesForHostObject(HostObject hostObject)
        {
            var topReferences = HostObjectUtils.GetTopFaces(hostObject);
            var bottomReferences = HostObjectUtils.GetBottomFaces(hostObject);

            var topEdges = GetNonDuplicateEdges(hostObject, topReferences);
            var bottomEdges = GetNonDuplicateEdges(hostObject, bottomReferences);
            var allCurves = topEdges.Concat(bottomEdges).ToList();

            var curveSets = _curveSetCollector
                .Collect(allCurves, CurveSetType.Default)
                .ToList();

            var result = curveSets
                .Select(x => new CurveSet(x))
                .ToList();
            return result;
        }

        /// <summary>
        /// Keeps an edge only when exactly one of its two adjacent faces is in the given face list.
        /// Example: a top split into faces A and B drops their shared edge, because both sides are
        /// in the list (count 2), and keeps A's outer edge, whose other face is a side face (count
        /// 1).
        /// </summary>
        private IList<Curve> GetNonDuplicateEdges(HostObject elem, IList<Reference> references)
        {
            List<Face> faces = references
                .Select(elem.GetGeometryObjectFromReference)
                .Where(x => x is Face)
                .Cast<Face>()
                .ToList();
            var result = faces
                .Where(x => x != null)
                .SelectMany((s) => s.EdgeLoops.Cast<EdgeArray>())
                .SelectMany(s => s.Cast<Edge>().ToList())
                .Where((Edge edge) =>
                    Enumerable.Range(0, 2)
                        .Select(edge.GetFace)
                        .Count(faces.Contains) == 1)
                .Select(s => s.AsCurve())
                .ToList();
            return result;
        }

        /// <summary>
        /// For a TopographySurface only Mesh objects are walked here; its PolyLine contours are
        /// left to GetContourCurves.
        /// </summary>
        private List<Curve> GetCurvesFromGeometry(Element elem)
        {
            var geo = elem.get_Geometry(new Options());
            if (elem is TopographySurface)
            {
                return geo
                    .Where(x => x is Mesh)
                    .SelectMany(x => CollectCurves(x))
                    .ToList();
            }

            return geo
                .SelectMany(x => CollectCurves(x))
                .ToList();
        }

        /// <summary>
        /// Removes repeats as HashSet equality for Curve sees them; the order of the returned list
        /// is not tied to the input order.
        /// </summary>
        private List<Curve> DistCurves(List<Curve> curves)
        {
            var result = new HashSet<Curve>(curves);
            return result.ToList();
        }

        private IList<List<Curve>> CollectCurveSet(Element elem, List<Curve> curves)
        {
            var curveSetType = GetCurveSetType(elem);
            var curveSets = _curveSetCollector.Collect(curves, curveSetType);
            return curveSets.ToList();
        }

        /// <summary>
        /// Import instances get their own set type for the collector; every other element uses
        /// Default.
        /// </summary>
        private CurveSetType GetCurveSetType(Element elem)
        {
            switch (elem)
            {
                case ImportInstance _:
                    return CurveSetType.Import;
                default:
                    return CurveSetType.Default;
            }
        }

        /// <summary>
        /// Recursive dispatch over geometry kinds: GeometryElement and GeometryInstance recurse
        /// into their children, and any other kind contributes no curves.
        /// </summary>
        private IEnumerable<Curve> CollectCurves(GeometryObject geometryObject)
        {
            switch (geometryObject)
            {
                case Solid solid:
                    return CollectCurvesForSolid(solid);
                case Mesh mesh:
                    return CollectCurvesForMesh(mesh);
                case Curve curve:
                    return CollectCurvesForCurve(curve);
                case GeometryElement elem:
                    return CollectCurvesForGeomElem(elem);
                case PolyLine polyLine:
                    return CollectCurvesForPolyLine(polyLine);
                case GeometryInstance gInstance:
                    return CollectCurvesForGeometryInstance(gInstance);
                default:
                    return new List<Curve>();
            }
        }

        private IEnumerable<Curve> CollectCurvesForGeometryInstance(GeometryInstance geometryInstance)
        {
            // GetInstanceGeometry returns the instance's geometry in model coordinates, so nested
            // curves line up with the rest of the element.
            var geometryObjects = geometryInstance.GetInstanceGeometry().ToList();
            return geometryObjects.SelectMany(CollectCurves);
        }

        private IEnumerable<Curve> CollectCurvesForPolyLine(PolyLine polyLine)
        {
            var coordinates = polyLine.GetCoordinates();
            return PointsToLine(coordinates);
        }

        /// <summary>
        /// Builds a line from each point to the next point that is more than 0.00001 away, skipping
        /// a point that repeats the one before it. Example: A, A, B, C gives A to B (i=0), skips
        /// i=1, then B to C (i=2): two lines. A list with fewer than two points gives none.
        /// </summary>
        private IList<Curve> PointsToLine(IList<XYZ> points)
        {
            Line line = null;
            var result = new List<Curve>();
            for (int i = 0; i < points.Count - 1; i += 1)
            {
                XYZ point = points[i];
                if (i > 0 && points[i - 1].DistanceTo(point) <= 0.00001)
                {
                    continue;
                }

                var nextPoint = GetNextPoint(i, points);
                if (nextPoint == null)
                {
                    // No distinct point remains after this one, so no later segment can be formed.
                    break;
                }

                line = Line.CreateBound(point, nextPoint);
                result.Add(line);
            }

            return result;
        }

        /// <summary>
        /// Returns the first later point farther than 0.00001 from points[i], or null when all
        /// remaining points coincide with it.
        /// </summary>
        private XYZ GetNextPoint(int i, IList<XYZ> points)
        {
            var point = points[i];
            for (int j = i + 1; j < points.Count; j += 1)
            {
                var p = points[j];
                if (point.DistanceTo(p) > 0.00001)
                {
                    return p;
                }
            }

            return null;
        }

        private IEnumerable<Curve> CollectCurvesForGeomElem(GeometryElement geomElem)
        {
            return geomElem.SelectMany(CollectCurves);
        }

        private IEnumerable<Curve> CollectCurvesForCurve(Curve curve)
        {
            return new List<Curve> { curve };
        }

        private IEnumerable<Curve> CollectCurvesForSolid(Solid solid)
        {
            // An edge is listed in the loops of both faces it borders; the HashSet drops repeats
            // as Edge equality sees them before edges become curves.
            var result = new HashSet<Edge>(solid.Faces.Cast<Face>().SelectMany(s => s.EdgeLoops.Cast<EdgeArray>())
                .SelectMany(s => s.Cast<Edge>()).ToList());
            return result.Select(s => s.AsCurve());
        }

        private IEnumerable<Curve> CollectCurvesForMesh(Mesh mesh)
        {
            var lines = GetAllMeshLines(mesh);
            return GetNonDublicateLines(lines);
        }

        /// <summary>
        /// Keeps only MeshLines that occur once under MeshLine's own equality; an edge that two
        /// triangles report and that compares equal is removed entirely, so shared interior edges
        /// vanish and outer edges remain.
        /// </summary>
        private IEnumerable<Curve> GetNonDublicateLines(IList<MeshLine> lines)
        {
            var linesGroup = lines
                .GroupBy(x => x)
                .Where(x => x.Count() == 1)
                .SelectMany(x => x.Select(x => x.Curve));
            return linesGroup.ToList();
        }

        private IList<MeshLine> GetAllMeshLines(Mesh mesh)
        {
            // Every triangle contributes up to three lines; degenerate triangles and failed lines
            // contribute none.
            var result = Enumerable.Range(0, mesh.NumTriangles)
                .Select(mesh.get_Triangle)
                .SelectMany(GetTriangleLines)
                .Where(x => x != null)
                .ToList();
            return result;
        }

        private IEnumerable<MeshLine> GetTriangleLines(MeshTriangle triangle)
        {
            // Vertices within 0.01 of each other, as judged by XYZComparer, are merged; fewer than
            // three left means the triangle is collapsed and yields no edges.
            var points = Enumerable.Range(0, 3)
                .Select(triangle.get_Vertex)
                .Distinct(new XYZComparer(0.01))
                .ToList();
            if (points.Count < 3)
            {
                return new List<MeshLine>();
            }

            var lines = points
                .Select((s, index) =>
                {
                    try
                    {
                        var nextIndex = index == 2 ? 0 : index + 1;
                        // Produces the edges v0 to v1, v1 to v2 and v2 to v0, each carrying the
                        // two mesh vertex indices of its ends; with exactly three points the
                        // inline index equals nextIndex.
                        return new MeshLine(Line.CreateBound(s, points[index == points.Count - 1 ? 0 : index + 1]),
                            triangle.get_Index(index), triangle.get_Index(nextIndex));
                    }
                    catch
                    {
                        // A line that CreateBound rejects is turned into null and filtered out, so
                        // one bad edge does not stop the rest of the mesh.
                        return null;
                    }
                })
                .Where(x => x != null);
            return lines;
        }
    }
}
