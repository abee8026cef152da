/*
 * Builds point sets for editing topography from a mesh, and lets the user pick one stretch of a
 * surface border. TopographyMeshBuilder does its setup in the constructor: it converts and
 * transforms the mesh into solids and splits every non-degenerate triangle into edge lines.
 * Generate then reads an offset request, samples points by subdividing those edges or by
 * simplifying the mesh, transforms them, lifts them along Z and shows them as markers.
 * BorderPointFinder matches a picked point against border loops from an analyser and passes the
 * stretch to an edge sampler. MeshEdge models one triangle edge in face UV space, and ListPool
 * recycles topo point lists.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Lists handed back through AcceptTopoPoints are pushed onto a stack, and Rent pops the most
/// recently returned one; a new empty list is made only when the stack is empty. Initialize must
/// run before either call, because the stack is null until then. Returned lists are not cleared, so
/// a rented list can still hold the points it had when it was returned.
/// </summary>
internal sealed class ListPool : ITopoPointSink
{
    private Stack<IList<ITopoPoint>> pool;
    public ListPool()
    { }
    public void Initialize()
    {
        // Replacing the stack discards every list pooled so far.
        pool = new Stack<IList<ITopoPoint>>();
    }
    public IList<ITopoPoint> Rent()
    {
        if (!pool.Any())
        {
            IList<ITopoPoint> list = new List<ITopoPoint>();
            return list;
        }
        return pool.Pop();
    }
    public void AcceptTopoPoints(IList<ITopoPoint> points)
    {
        pool.Push(points);
    }
}
internal sealed partial class BorderPointFinder : IPointCollector
{
    private readonly ITopoPointManager pointManager;
    private readonly ISelectionFilterFactory selectionFilterFactory;
    private readonly IEdgeSampler edgeSampler;
    private readonly IEditorContext editorContext;
    private readonly ITopoManager topoManager;
    private readonly IAppStateReset appStateReset;
    private readonly ITopoBordersAnalyser bordersAnalyser;
    /// <summary>
    /// These four fields are overwritten by Initialize on each CollectPoints call, so they always
    /// describe the most recent call.
    /// </summary>
    private TopographySurface surface;
    private UIApplication uiApplication;
    private Document document;
    private UIDocument uiDocument;
    public BorderPointFinder(ITopoPointManager pointManager, ISelectionFilterFactory selectionFilterFactory, IEdgeSampler edgeSampler, IEditorContext editorContext, ITopoManager topoManager, IAppStateReset appStateReset, ITopoBordersAnalyser bordersAnalyser)
    {
        this.pointManager = pointManager;
        this.selectionFilterFactory = selectionFilterFactory;
        this.edgeSampler = edgeSampler;
        this.editorContext = editorContext;
        this.topoManager = topoManager;
        this.appStateReset = appStateReset;
        this.bordersAnalyser = bordersAnalyser;
    }
    /// <summary>
    /// Returns an empty list when the topography is null, when nothing is picked, when the pick
    /// lies on no border or when no next point is found; in the last two cases the start marker
    /// shown earlier is cleared first. Otherwise the edge sampler receives start, end, the whole
    /// border and the editor's extremum.
    /// </summary>
    public IList<XYZ> CollectPoints(UIApplication application, TopographySurface topography)
    {
        if (topography == null)
        {
            return new List<XYZ>();
        }
        Initialize(application, topography);
        ITopoPoint start;
        IList<ITopoPoint> border;
        ITopoPoint end;
        // Borders are analysed and turned into managed points before the pick, so the picked point
        // can be compared against ready vertex lists.
        IList<List<Line>> borders = GetBorders();
        IList<List<ITopoPoint>> borderPoints = ToTopoPointBorders(borders);
        start = PickPoint();
        if (start == null)
        {
            return new List<XYZ>();
        }
        ShowPoint(start);
        border = FindBorder(borderPoints, start);
        if (border == null)
        {
            ResetPoint(start);
            return new List<XYZ>();
        }
        end = FindNextPoint(border, start);
        if (end == null)
        {
            ResetPoint(start);
            return new List<XYZ>();
        }
        return edgeSampler.SampleEdge(start, end, border, editorContext.GetExtremum());
    }
    private void ResetPoint(ITopoPoint point)
    {
        point.ClearPoint();
    }
    private void ShowPoint(ITopoPoint point)
    {
        point.Show();
    }
    /// <summary>
    /// Returns the first border with a vertex almost equal in position to the target, or null if
    /// none has one. A vertex shared by two borders matches whichever comes first in the analyser's
    /// order.
    /// </summary>
    private IList<ITopoPoint> FindBorder(IList<List<ITopoPoint>> borders, ITopoPoint target)
    {
        return borders.FirstOrDefault(delegate (List<ITopoPoint> border)
        {
            return border.Any(point => point.GetPosition().IsAlmostEqualTo(target.GetPosition()));
        });
    }
    private ITopoPoint GetPointFromReference(Reference reference)
    {
        // Resolves the reference to its element and turns the first point geometry found on it
        // into a managed topo point; it yields null when the element has no point geometry.
        Element element = document.GetElement(reference);
        XYZ location = GetPointLocation(element);
        if (location == null)
        {
            return null;
        }
        return pointManager.ManagePoints(location);
    }
    private XYZ GetPointLocation(Element element)
    {
        // Geometry is read with default Options; if no object is a Point, the null-conditional
        // makes the result null rather than throwing.
        return (element.get_Geometry(new Options()).FirstOrDefault(delegate (GeometryObject geometry)
        {
            return geometry is Autodesk.Revit.DB.Point;
        }) as Autodesk.Revit.DB.Point)?.Coord;
    }
    private IList<List<ITopoPoint>> ToTopoPointBorders(IList<List<Line>> borders)
    {
        return borders.Select(ToTopoPoints).ToList();
    }
    private List<ITopoPoint> ToTopoPoints(List<Line> border)
    {
        // A vertex for which ManagePoints returns null is dropped, so the list can be shorter than
        // the border's vertex count.
        return GetBorderVertices(border).Select(pointManager.ManagePoints).Where(delegate (ITopoPoint point)
        {
            return point != null;
        }).ToList();
    }
    /// <summary>
    /// Expects the lines to be chained end to start: it takes the first line's start and then the
    /// end of every line. For a closed loop A→B, B→C, C→A the result is A, B, C, A, so the first
    /// vertex appears twice. An empty border makes First() throw InvalidOperationException.
    /// </summary>
    private IList<XYZ> GetBorderVertices(List<Line> border)
    {
        List<XYZ> vertices = new List<XYZ>
        {
            border.First().GetEndPoint(0)
        };
        List<XYZ> endPoints = border.Select(delegate (Line line)
        {
            return line.GetEndPoint(1);
        }).ToList();
        vertices.AddRange(endPoints);
        return vertices;
    }
    private IList<List<Line>> GetBorders()
    {
        return bordersAnalyser.GetBorders(surface);
    }
    private void Initialize(UIApplication application, TopographySurface topography)
    {
        // Document and UI document both come from ActiveUIDocument, so an active document must be
        // open.
        uiApplication = application;
        surface = topography;
        document = application.ActiveUIDocument.Document;
        uiDocument = application.ActiveUIDocument;
    }
}
/// <summary>
/// Wraps one edge of a mesh triangle, from vertex index to the next index, together with its UV
/// projection, UV bounds and a UV segment, all computed once in the constructor.
/// </summary>
internal sealed class MeshEdge
{
    private readonly IList<XYZ> vertices;
    private readonly IList<uint> indices;
    private readonly IList<UV> uvs;
    private readonly RTree.Rectangle bounds;
    private readonly UvSegment segment;
    public MeshEdge(MeshTriangle triangle, int index, Face face)
    {
        // Wraps around the triangle: index 2 pairs with 0, giving the edge from vertex 2 to vertex
        // 0.
        int nextIndex = index == 2 ? 0 : index + 1;
        vertices = GetVertices(triangle, index, nextIndex);
        indices = GetIndices(triangle, index, nextIndex);
        // Vertices that face.Project returns null for are skipped, so uvs can hold 0, 1 or 2
        // entries; IsValidEdge and CreateSegment both check for exactly 2.
        uvs = ProjectToFace(vertices, face);
        bounds = ServiceLocator.GetBoundsCalculator().CalculateBounds(uvs);
        segment = CreateSegment();
    }
    public IList<UV> GetUvs()
    {
        // Returns a copy, so callers cannot change the edge's stored UVs.
        return uvs.ToList();
    }
    public RTree.Rectangle GetBounds()
    {
        return bounds;
    }
    public UvSegment GetSegment()
    {
        return segment;
    }
    public bool IsValidEdge()
    {
        return uvs.Count == 2 && GetBounds() != null;
    }
    private UvSegment CreateSegment()
    {
        if (uvs.Count != 2)
        {
            return null;
        }
        return new UvSegment(uvs[0], uvs[1]);
    }
    private IList<UV> ProjectToFace(IList<XYZ> points, Face face)
    {
        return (from result in points.Select(face.Project)
                where result != null
                select result.UVPoint).ToList();
    }
    private IList<uint> GetIndices(MeshTriangle triangle, int first, int second)
    {
        return new List<uint>
        {
            triangle.get_Index(first),
            triangle.get_Index(second)
        };
    }
    private IList<XYZ> GetVertices(MeshTriangle triangle, int first, int second)
    {
        return new List<XYZ>
        {
            triangle.get_Vertex(first),
            triangle.get_Vertex(second)
        };
    }
    /// <summary>
    /// Equal when every index of this edge also appears in the other, so edge (3,7) equals edge
    /// (7,3) and direction does not matter.
    /// </summary>
    public override bool Equals(object obj)
    {
        MeshEdge other = obj as MeshEdge;
        if (other == null)
        {
            return false;
        }
        return indices.All(delegate (uint index)
        {
            return other.indices.Any(delegate (uint otherIndex)
            {
                return index == otherIndex;
            });
        });
    }
    public override int GetHashCode()
    {
        // Summing the two indices gives both directions the same hash, which agrees with Equals;
        // in the default unchecked context a uint sum that overflows wraps before the cast to int.
        return (int)indices.Aggregate((uint sum, uint next)=> { return sum + next; });
    }
}
internal sealed partial class TopographyMeshBuilder : IGeometryMatcher
{
    private readonly Document document;
    private readonly Mesh mesh;
    /// <summary>
    /// The solids are built once from the converted mesh and already carry the transform; the edge
    /// lines below do not.
    /// </summary>
    private readonly IList<GeometryObject> solids;
    /// <summary>
    /// Replaced on every Generate; earlier markers are not removed here.
    /// </summary>
    private IList<ITopoPoint> points;
    /// <summary>
    /// Stays InvalidElementId until CreateDirectShape runs, which makes IsShapeValid return false
    /// until then.
    /// </summary>
    private ElementId shapeId;
    private IList<Line> edges;
    private readonly Mesh sourceMesh;
    private readonly Transform transform;
    public TopographyMeshBuilder(Document document, Mesh mesh, Transform transform)
    {
        this.document = document;
        this.mesh = mesh;
        this.transform = transform;
        // The mesh and transform must be assigned before CreateSolids runs, because it reads both
        // fields.
        solids = CreateSolids();
        points = new List<ITopoPoint>();
        shapeId = ElementId.InvalidElementId;
        edges = GetEdges(mesh);
        sourceMesh = mesh;
    }
    private IList<GeometryObject> CreateSolids()
    {
        return (from solid in ServiceLocator.GetGeometryConverter().Convert(mesh).Where(delegate (GeometryObject geometry)
        {
            return geometry is Autodesk.Revit.DB.Solid;
        }).Cast<Autodesk.Revit.DB.Solid>().Select(TransformSolid)
                select solid).Cast<GeometryObject>().ToList();
    }
    private IList<Line> GetEdges(Mesh source)
    {
        return CollectEdges(source);
    }
    private IList<Line> CollectEdges(Mesh source)
    {
        return Enumerable.Range(0, source.NumTriangles).Select(source.get_Triangle).SelectMany(GetTriangleEdges).ToList();
    }
    /// <summary>
    /// Vertices closer than 1E-05 are merged, so a triangle with a repeated vertex gives no edges.
    /// An edge shared by two triangles is produced once for each of them; the repeated points this
    /// causes are later passed through the point utility in DivideEdges.
    /// </summary>
    private IEnumerable<Line> GetTriangleEdges(MeshTriangle triangle)
    {
        List<XYZ> vertices = Enumerable.Range(0, 3).Select(triangle.get_Vertex).Distinct(new UltimateTopographyEditTool.Common.Compareres.XYZComparer(1E-05)).ToList();
        if (vertices.Count < 3)
        {
            return new List<Line>();
        }
        // Pairs each vertex with the next, wrapping from the last vertex back to the first, giving
        // three edges per triangle.
        return from item in vertices.Select(delegate (XYZ vertex, int index)
               {
                   return new
                   {
                       EndPoint = vertex,
                       Index = index
                   };
               })
               where item.Index < vertices.Count
               select Line.CreateBound(item.EndPoint, vertices[(item.Index + 1) % vertices.Count]);
    }
    public bool IsShapeValid()
    {
        return ShapeExists();
    }
    /// <summary>
    /// True only when an id has been recorded and it still resolves to a valid element; a deleted
    /// shape makes GetElement return null, so the result is false.
    /// </summary>
    private bool ShapeExists()
    {
        if (!shapeId.Equals(ElementId.InvalidElementId))
        {
            return document.GetElement(shapeId)?.IsValidObject ?? false;
        }
        return false;
    }
    public void Generate()
    {
        // The request is read first because CreatePoints needs both its density and its offset;
        // UpdateShape runs only after the points list has been replaced.
        OffsetRequest request = GetOffsetRequest();
        CreatePoints(request);
        UpdateShape();
    }
    private DirectShape CreateDirectShape()
    {
        // The shape goes into the Topography category and is marked. Its id is recorded so that
        // IsShapeValid, GetElementIds and MatchesGeometry(ElementId) can find it. Like any Revit
        // model change it must run inside an open transaction.
        DirectShape shape = DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_Topography));
        ServiceLocator.GetShapeMarker().Set(shape);
        shapeId = shape.Id;
        return shape;
    }
    private void CreatePoints(OffsetRequest request)
    {
        // Points are sampled in mesh coordinates, then transformed, then raised along Z by the
        // offset. With an identity transform and an offset of 0.5, the sample (1,2,3) becomes a
        // marker at (1,2,3.5).
        IList<XYZ> sampled = SamplePoints(request);
        IList<XYZ> transformed = ApplyTransform(sampled);
        double offset = request.GetOffset();
        Transform translation = Transform.CreateTranslation(XYZ.BasisZ * offset);
        points = (from point in transformed
                  select CreateMarker(translation.OfPoint(point))).Cast<ITopoPoint>().ToList();
        ShowPoints();
    }
    private IList<XYZ> ApplyTransform(IList<XYZ> source)
    {
        return (from point in source
                select transform.OfPoint(point)).ToList();
    }
    private void ShowPoints()
    {
        foreach (ITopoPoint point in points)
        {
            point.Show();
        }
    }
    private IList<XYZ> SamplePoints(OffsetRequest request)
    {
        // Density 0.5 and above subdivides edges, and density below 0.5 simplifies the mesh. A NaN
        // density makes Math.Sign throw ArithmeticException, so the default branch cannot be
        // reached.
        switch (System.Math.Sign(request.Density - 0.5))
        {
            case 1:
                return DensifyEdges(request);
            case -1:
                return SimplifyMesh(request);
            case 0:
                return DensifyEdges(request);
            default:
                return new List<XYZ>();
        }
    }
    private IList<XYZ> SimplifyMesh(OffsetRequest request)
    {
        // Target count is the vertex count divided by the factor, truncated: density 0.3 gives
        // factor (0.5-0.3)*10+1 = 3, so 900 vertices become a target of 300.
        double factor = GetSimplificationFactor(request.Density);
        int targetCount = (int)(mesh.Vertices.Count / factor);
        GeometryObject simplified = ServiceLocator.GetMeshSimplifier().Simplify(mesh, targetCount);
        return GetVertices(simplified);
    }
    /// <summary>
    /// A solid gives its tessellated edge points, passed through the point utility; a mesh gives
    /// its own vertex list; null and any other geometry give an empty list.
    /// </summary>
    private IList<XYZ> GetVertices(GeometryObject geometry)
    {
        if (geometry == null)
        {
            return new List<XYZ>();
        }
        switch (geometry)
        {
            case Autodesk.Revit.DB.Solid solid:
                return GetSolidVertices(solid);
            case Autodesk.Revit.DB.Mesh _:
                break;
            default:
                return new List<XYZ>();
        }
        return GetMeshVertices(geometry as Autodesk.Revit.DB.Mesh);
    }
    private IList<XYZ> GetMeshVertices(Autodesk.Revit.DB.Mesh source)
    {
        return source.Vertices;
    }
    private IList<XYZ> GetSolidVertices(Autodesk.Revit.DB.Solid solid)
    {
        List<XYZ> vertices = solid.Edges.Cast<Edge>().Select(delegate (Edge edge)
        {
            return edge.AsCurve();
        }).SelectMany(delegate (Curve curve)
        {
            return curve.Tessellate();
        }).ToList();
        return ServiceLocator.GetPointUtilities().InitialiseAndDistinct(vertices, 1E-05, true);
    }
    private double GetSimplificationFactor(double density)
    {
        // Density 0 gives factor 6 and density 0.4 gives 2, so lower density means fewer target
        // vertices. A factor within 0.001 of 1 is returned as exactly 1.0.
        double factor = (0.5 - density) * 10.0 + 1.0;
        if (System.Math.Abs(6.0 - density) < 0.001)
        {
            return 6.0;
        }
        if (System.Math.Abs(factor - 1.0) < 0.001)
        {
            return 1.0;
        }
        return factor;
    }
    private IList<XYZ> DensifyEdges(OffsetRequest request)
    {
        // The density factor is scaled by 5 and truncated. Density 0.75 gives factor 0.5 and 2
        // divisions, density 1 gives 5, and density 0.5 gives 0, so each edge then contributes
        // only its two end points.
        int divisions = (int)(GetDensityFactor(request.Density) * 5.0);
        return DivideEdges(divisions);
    }
    private double GetDensityFactor(double density)
    {
        double factor = (density - 0.5) / 0.5;
        if (System.Math.Abs(1.0 - density) < 0.001)
        {
            return 1.0;
        }
        if (System.Math.Abs(factor) < 0.001)
        {
            return 0.0;
        }
        return factor;
    }
    private IList<XYZ> DivideEdges(int divisions)
    {
        List<XYZ> divided = edges.SelectMany(delegate (Line edge)
        {
            return DivideLine(edge, divisions);
        }).ToList();
        return ServiceLocator.GetPointUtilities().InitialiseAndDistinct(divided, 1E-05, true);
    }
    private IEnumerable<XYZ> DivideLine(Line line, int divisions)
    {
        // A step of parameter length/(divisions+1) gives points at the start plus 0 to divisions
        // steps, and then the exact end point. With 2 divisions over parameters 0 to 3 the step is
        // 1, giving points at 0, 1, 2 and 3. Evaluate is called with normalized false, so raw
        // parameters are used.
        double step = (line.GetEndParameter(1) - line.GetEndParameter(0)) / (double)(divisions + 1);
        List<XYZ> result = new List<XYZ>();
        for (int index = 0; index < divisions + 1; index++)
        {
            result.Add(line.Evaluate(line.GetEndParameter(0) + (double)index * step, false));
        }
        result.Add(line.GetEndPoint(1));
        return result;
    }
    public IList<ElementId> GetElementIds()
    {
        // Marker ids are followed by the shape id, and invalid ids are removed, so before a shape
        // exists only marker ids are returned.
        List<ElementId> ids = (from point in points
                               select point.GetElementId()).ToList();
        ids.Add(shapeId);
        return (from id in ids
                where id != ElementId.InvalidElementId
                select id).ToList();
    }
    public IList<ITopoPoint> GetPoints()
    {
        return points;
    }
    public bool MatchesGeometry(XYZ point)
    {
        return true;
    }
    public bool MatchesGeometry(ElementId id)
    {
        return shapeId.Equals(id);
    }
    public bool MatchesGeometry(GeometryObject geometry)
    {
        // Compares by reference with the mesh given to the constructor, so only that same object
        // matches.
        return sourceMesh == geometry;
    }
    private OffsetRequest GetOffsetRequest()
    {
        return ServiceLocator.GetOffsetProvider().GetOffsetRequest();
    }
    private Autodesk.Revit.DB.Solid TransformSolid(Autodesk.Revit.DB.Solid solid)
    {
        return SolidUtils.CreateTransformed(solid, transform);
    }
    private TopoPointMarker CreateMarker(XYZ point)
    {
        return new TopoPointMarker(document, point);
    }
}
internal sealed class SchemaGuidHolder
{
    /// <summary>
    /// The Guid is parsed from a resource string when the object is built; new Guid throws
    /// FormatException if the string is not in GUID form.
    /// </summary>
    private Guid schemaGuid = new Guid(ResourceCache.GetString(2099176451));
    public SchemaGuidHolder()
    {}
}
internal sealed class StorageFilterProvider : StorageBase
{
    private readonly Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter filter;
    private Guid schemaGuid = new Guid(ResourceCache.GetString(2099180607));
    public StorageFilterProvider()
    {
        // Field initializers run before the constructor body, so schemaGuid is already set when
        // the filter is created.
        filter = new Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter(schemaGuid);
    }
}
