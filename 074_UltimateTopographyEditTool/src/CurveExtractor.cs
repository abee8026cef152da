/*
 * Turns one Revit element into a list of CurveChain objects by one of three paths. Host objects
 * give the boundary edges of their top and bottom faces, and curve elements give every curve
 * element reachable through end joins. Any other element has its geometry walked recursively for
 * curves, which are deduplicated and ordered into chains by the injected orderer. For a
 * TopographySurface, the mesh geometry is chained apart from the rest, and from its triangles only
 * edges that group with another edge are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common.Compareres;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

// ReSharper disable once CheckNamespace
internal sealed class CurveExtractor : IElementCollector4
{
    /// <summary>
    /// Shared by the host-object and geometry paths; it splits an unordered curve list into ordered
    /// lists, one per chain.
    /// </summary>
    private ICurveOrderer curveOrderer;
    /// <summary>
    /// Decides which path CollectElements takes and also filters the join candidates during the
    /// connected-element walk.
    /// </summary>
    private readonly ISelectionFilterFactory filterFactory;

    public CurveExtractor(ICurveOrderer orderer, ISelectionFilterFactory factory)
    {
        curveOrderer = orderer;
        filterFactory = factory;
    }

    /// <summary>
    /// The host-object test runs before the curve-element test, so an element passing both takes
    /// the face path.
    /// </summary>
    public IList<CurveChain> CollectElements(Element element)
    {
        if (filterFactory.IsHostObjectElement(element))
        {
            return CollectHostObjectChains(element as HostObject);
        }

        if (filterFactory.CreateCurveElementFilter().PassesFilter(element))
        {
            return CollectCurveElementChains(element as CurveElement);
        }

        // Only bound curves reach the orderer; unbound ones are dropped here.
        var boundedCurves = GetGeometryCurves(element)
            .Where(curve => curve.IsBound)
            .ToList();

        List<Curve> distinctCurves = RemoveDuplicates(boundedCurves);

        List<CurveChain> geometryChains = OrderCurves(element, distinctCurves)
            .Select(indexedLines => new CurveChain(indexedLines))
            .ToList();

        // For any element that is not a TopographySurface this list is empty, so the result is
        // just the geometry chains.
        IList<CurveChain> topographyChains = CollectTopographyChains(element);

        List<CurveChain> chains = geometryChains.Concat(topographyChains).ToList();
        return chains;
    }

    private IList<CurveChain> CollectTopographyChains(Element element)
    {
        var topographyCurves = GetTopographyCurves(element).ToList();

        List<Curve> distinctCurves = RemoveDuplicates(topographyCurves);

        return OrderCurves(element, distinctCurves)
            .Select(indexedLines => new CurveChain(indexedLines))
            .ToList();
    }

    private IList<Curve> GetTopographyCurves(Element element)
    {
        // Geometry is read with default Options, the same as in GetGeometryCurves, so the mesh and
        // non-mesh parts come from the same geometry.
        GeometryElement geometry = element.get_Geometry(new Options());
        if (element is TopographySurface)
        {
            return geometry
                .Where(geometryObject => geometryObject is Mesh)
                .SelectMany(ExtractCurves)
                .ToList();
        }

        return new List<Curve>();
    }

    private IList<CurveChain> CollectCurveElementChains(CurveElement curveElement)
    {
        // Ids whose element is not a CurveElement with a LocationCurve are dropped before their
        // curves are taken.
        var curves = CollectConnectedElementIds(curveElement)
            .Select(id => curveElement.Document.GetElement(id))
            .Where(connected => connected is CurveElement)
            .Where(connected => connected.Location is LocationCurve)
            .Cast<CurveElement>()
            .Select(connected => connected.GeometryCurve)
            .ToList();

        // All connected curves form one chain, in the enumeration order of the returned id set.
        return new List<CurveChain>
        {
            new CurveChain(curves
                .Select(curve => new TopoCurve(curve))
                .ToList(), false)
        };
    }

    /// <summary>
    /// Depth-first walk over both ends of each location curve. The start element is always in the
    /// result, even when it has no joins.
    /// </summary>
    public IEnumerable<ElementId> CollectConnectedElementIds(Element element)
    {
        var visitedIds = new HashSet<ElementId>();
        var pending = new Stack<Element>();

        pending.Push(element);

        while (pending.Count > 0)
        {
            Element current = pending.Pop();

            // Ids are marked when popped, not when pushed, so an element reachable by two routes
            // can be pushed twice; the second Add has no effect.
            visitedIds.Add(current.Id);

            var locationCurve = current.Location as LocationCurve;
            // Elements with an unbound or cyclic curve have no usable ends, so they stay in the
            // result but the walk does not continue through them.
            if (locationCurve == null || !locationCurve.Curve.IsBound || locationCurve.Curve.IsCyclic)
            {
                continue;
            }

            // A candidate is followed only if it is unvisited, passes the curve-element filter and
            // actually touches this curve at an endpoint.
            foreach (Element joined in Enumerable.Range(0, 2)
                         .SelectMany(end => locationCurve.get_ElementsAtJoin(end).Cast<Element>())
                         .Where(candidate => !visitedIds.Contains(candidate.Id))
                         .Where(filterFactory.CreateCurveElementFilter().PassesFilter)
                         .Where(candidate => candidate != null)
                         .Where(candidate => SharesEndpoint(locationCurve, candidate.Location as LocationCurve)))
            {
                pending.Push(joined);
            }
        }

        return visitedIds;
    }

    /// <summary>
    /// Checks all four endpoint pairings with IsAlmostEqualTo. For example, (0,0,0)-(1,0,0) and
    /// (1,0,0)-(1,1,0) match on (1,0,0).
    /// </summary>
    private bool SharesEndpoint(LocationCurve first, LocationCurve second)
    {
        var firstEndpoints = Enumerable.Range(0, 2).Select(index => first.Curve.GetEndPoint(index)).ToList();
        var secondEndpoints = Enumerable.Range(0, 2).Select(index => second.Curve.GetEndPoint(index)).ToList();
        return firstEndpoints.Any(point => secondEndpoints.Any(other => point.IsAlmostEqualTo(other)));
    }

    private IList<CurveChain> CollectHostObjectChains(HostObject hostObject)
    {
        IList<Reference> topFaces = HostObjectUtils.GetTopFaces(hostObject);
        IList<Reference> bottomFaces = HostObjectUtils.GetBottomFaces(hostObject);

        IList<Curve> topCurves = GetFaceCurves(hostObject, topFaces);
        IList<Curve> bottomCurves = GetFaceCurves(hostObject, bottomFaces);

        // Top and bottom curves are ordered together in Default mode, so one chain may mix curves
        // from both.
        List<Curve> curves = topCurves.Concat(bottomCurves).ToList();
        return curveOrderer
            .OrderCurves(curves, ChainMode.Default)
            .ToList()
            .Select(chain => new CurveChain(chain))
            .ToList();
    }

    private IList<Curve> GetFaceCurves(HostObject hostObject, IList<Reference> faceReferences)
    {
        var faces = faceReferences
            .Select(indexedReference => hostObject.GetGeometryObjectFromReference(indexedReference))
            .Where(geometryObject => geometryObject is Face)
            .Cast<Face>()
            .ToList();

        return faces
            .Where(face => face != null)
            .SelectMany(face => face.EdgeLoops.Cast<EdgeArray>())
            .SelectMany(edgeLoop => edgeLoop.Cast<Edge>())
            .Where(indexedEdge => !(faces.Contains(indexedEdge.GetFace(0)) && faces.Contains(indexedEdge.GetFace(1))))
            .Select(indexedEdge => indexedEdge.AsCurve())
            .ToList();
    }

    private List<Curve> GetGeometryCurves(Element element)
    {
        GeometryElement geometry = element.get_Geometry(new Options());
        // Meshes are skipped here because CollectTopographyChains handles them separately.
        if (element is TopographySurface)
        {
            return geometry
                .Where(geometryObject => !(geometryObject is Mesh))
                .SelectMany(ExtractCurves)
                .ToList();
        }

        return geometry.SelectMany(ExtractCurves).ToList();
    }

    /// <summary>
    /// Uses Curve's own Equals and GetHashCode, and the result order is not preserved; OrderCurves
    /// reorders the curves afterwards anyway.
    /// </summary>
    private List<Curve> RemoveDuplicates(List<Curve> curves)
    {
        return new HashSet<Curve>(curves).ToList();
    }

    private IList<List<Curve>> OrderCurves(Element element, List<Curve> curves)
    {
        ChainMode mode = GetChainMode(element);
        return curveOrderer
            .OrderCurves(curves, mode)
            .ToList();
    }

    private ChainMode GetChainMode(Element element)
    {
        if (element is ImportInstance)
        {
            return ChainMode.Imported;
        }

        return ChainMode.Default;
    }

    /// <summary>
    /// Dispatches on the runtime type. GeometryElement and GeometryInstance recurse back into this
    /// method, and any other type yields no curves.
    /// </summary>
    private IEnumerable<Curve> ExtractCurves(GeometryObject geometryObject)
    {
        var solid = geometryObject as Solid;
        if (solid != null)
        {
            return ExtractSolidCurves(solid);
        }

        var mesh = geometryObject as Mesh;
        if (mesh != null)
        {
            return ExtractMeshCurves(mesh);
        }

        var curve = geometryObject as Curve;
        if (curve != null)
        {
            return ExtractSingleCurve(curve);
        }

        var geometryElement = geometryObject as GeometryElement;
        if (geometryElement != null)
        {
            return ExtractElementCurves(geometryElement);
        }

        var polyLine = geometryObject as PolyLine;
        if (polyLine != null)
        {
            return ExtractPolyLineCurves(polyLine);
        }

        var instance = geometryObject as GeometryInstance;
        if (instance != null)
        {
            return ExtractInstanceCurves(instance);
        }

        return new List<Curve>();
    }

    private IEnumerable<Curve> ExtractInstanceCurves(GeometryInstance instance)
    {
        // GetInstanceGeometry gives the instance's geometry already transformed into model
        // coordinates.
        return instance.GetInstanceGeometry().SelectMany(ExtractCurves);
    }

    private IEnumerable<Curve> ExtractPolyLineCurves(PolyLine polyLine)
    {
        return CreateSegments(polyLine.GetCoordinates());
    }

    /// <summary>
    /// Each point starts a segment to the first later point more than 0.004 away. For points at x =
    /// 0, 1 and 1.002, index 0 gives 0→1; index 1 finds no point far enough, so the loop stops with
    /// one segment.
    /// </summary>
    private IList<Curve> CreateSegments(IList<XYZ> points)
    {
        var segments = new List<Curve>();
        for (int index = 0; index < points.Count - 1; index++)
        {
            XYZ start = points[index];

            XYZ end = FindNextDistinctPoint(index, points);
            if (end == null)
            {
                break;
            }

            var line = Line.CreateBound(start, end);

            segments.Add(line);
        }

        return segments;
    }

    /// <summary>
    /// Returns null when every remaining point lies within 0.004 of the start point.
    /// </summary>
    private XYZ FindNextDistinctPoint(int index, IList<XYZ> points)
    {
        XYZ start = points[index];
        for (int next = index + 1; next < points.Count; next++)
        {
            XYZ candidate = points[next];
            if (start.DistanceTo(candidate) > 0.004)
            {
                return candidate;
            }
        }

        return null;
    }

    private IEnumerable<Curve> ExtractElementCurves(GeometryElement geometryElement)
    {
        return geometryElement.SelectMany(ExtractCurves);
    }

    private IEnumerable<Curve> ExtractSingleCurve(Curve curve)
    {
        return new List<Curve>
        {
            curve
        };
    }

    private IEnumerable<Curve> ExtractSolidCurves(Solid solid)
    {
        // The Edge set collapses an edge that the shared enumeration returns for two neighbouring
        // faces, so it yields one curve instead of two.
        return new HashSet<Edge>(solid.Faces
                .Cast<Face>()
                .SelectMany(indexedFace => indexedFace.EdgeLoops.Cast<EdgeArray>())
                .SelectMany(indexedEdgeLoop => indexedEdgeLoop.Cast<Edge>())
                .ToList())
            .Select(indexedEdge => indexedEdge.AsCurve());
    }

    private IEnumerable<Curve> ExtractMeshCurves(Mesh mesh)
    {
        IList<CurveEdge> edges = GetMeshEdges(mesh);
        return GetSharedEdgeCurves(edges);
    }

    private IEnumerable<Curve> GetSharedEdgeCurves(IList<CurveEdge> edges)
    {
        // Groups use CurveEdge's equality, and only groups with at least two members survive.
        // Every member of a surviving group becomes a curve, so an edge shared by two triangles
        // gives two curves until RemoveDuplicates runs.
        return edges
            .GroupBy(indexedEdge => indexedEdge)
            .Where(indexedGrouping => indexedGrouping.Skip(1).Any())
            .SelectMany(indexedGrouping => indexedGrouping
                .Select(edge => edge.Edge.AsCurve()))
            .ToList();
    }

    private IList<CurveEdge> GetMeshEdges(Mesh mesh)
    {
        return Enumerable.Range(0, mesh.NumTriangles)
            .Select(mesh.get_Triangle)
            .SelectMany(GetTriangleEdges)
            .Where(edge => edge != null)
            .ToList();
    }

    private IEnumerable<CurveEdge> GetTriangleEdges(MeshTriangle triangle)
    {
        // Vertices within 1e-05 of each other count as one, so a degenerate triangle with two
        // coincident corners produces no edges.
        var vertices = Enumerable.Range(0, 3).Select(triangle.get_Vertex).Distinct(new XYZComparer(1e-05))
            .ToList();
        if (vertices.Count < 3)
        {
            return new List<CurveEdge>();
        }

        // Builds edges 0→1, 1→2 and 2→0, each tagged with the triangle's vertex indices, which
        // feed the grouping in GetSharedEdgeCurves.
        return vertices
            .Select((vertex, index) => new CurveEdge(
                Line.CreateBound(vertex, vertices[(index + 1) % vertices.Count]),
                triangle.get_Index(index),
                triangle.get_Index((index + 1) % vertices.Count)))
            .Where(edge => edge != null);
    }
}
