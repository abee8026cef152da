/*
 * Simplifies a topography mesh by merging nearby vertices and rebuilds the result as tessellated
 * geometry. PopulateVertexMap walks the vertices in order and builds an R-tree of squares of side
 * _step around each kept vertex. It maps each vertex to the first kept vertex whose square
 * overlaps its own, or to itself if none does. ComputeRedirectionTriangles rewrites each triangle
 * through that map and drops any triangle left with fewer than three distinct corners. The
 * surviving triangles become faces for TessellatedShapeBuilder, and the first geometry object it
 * produces is returned.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSimplifierNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class TopoSurfaceSimplifier : ITopoSimplifier
{
    /// <summary>
    /// Side of the square placed around each vertex in the XY plane; larger values merge more
    /// vertices.
    /// </summary>
    private double _step;

    public TopoSurfaceSimplifier() { }

    public GeometryObject Simplify(TopographySurface topo, double epsilon)
    {
        // Epsilon is used directly as the square size; there is no target vertex count here.
        _step = epsilon;
        Mesh mesh = FindTopoMesh(topo);
        // A surface whose geometry holds no Mesh gives null.
        if (mesh == null) return null;
        Dictionary<int, int> map = PopulateVertexMap(mesh, out int count);
        List<TriangleIndices> r_tri = ComputeRedirectionTriangles(mesh, map);
        return SimplifyFromPolyMesh(mesh.Vertices, r_tri);
    }

    public GeometryObject Simplify(TopographySurface topo, int threshold)
    {
        _step = 1;
        Mesh mesh = FindTopoMesh(topo);
        return Simplify(mesh, threshold);
    }

    public GeometryObject Simplify(Mesh mesh, int threshold)
    {
        _step = 1;
        if (mesh == null) return null;
        Dictionary<int, int> map = ComputeTopoMesh(mesh, threshold);
        List<TriangleIndices> r_tri = ComputeRedirectionTriangles(mesh, map);
        // When every triangle has collapsed, no face can be built, so null is returned.
        if (CollectionHelper.IsNullOrEmpty(r_tri)) return null;
        return SimplifyFromPolyMesh(mesh.Vertices, r_tri);
    }

    private Dictionary<int, int> ComputeTopoMesh(Mesh mesh, int threshold)
    {
        Dictionary<int, int> map;
        // Doubles the square size until fewer than threshold vertices are kept; with threshold 500
        // and 1200, 700, then 300 kept at steps 1, 2 and 4, the loop ends at step 4.
        while (true)
        {
            map = PopulateVertexMap(mesh, out int count);
            if (count < threshold) break;
            _step *= 2;
        }
        return map;
    }

    private List<TriangleIndices> ComputeRedirectionTriangles(Mesh a, Dictionary<int, int> vertex_map)
    {
        List<TriangleIndices> rdirectionTriangles = new List<TriangleIndices>();
        for (int i = 0; i < a.NumTriangles; i++)
        {
            MeshTriangle meshTriangle = a.get_Triangle(i);
            // Each corner is redirected to its kept vertex and duplicates are removed, so a
            // triangle with two corners merged shrinks below three entries and is skipped.
            List<int> triangle = Enumerable.Range(0, 3)
                .Select(k => meshTriangle.get_Index(k))
                .Select(x => vertex_map[(int)x]).Distinct().ToList();
            if (triangle.Count == 3)
                rdirectionTriangles.Add(new TriangleIndices(triangle));
        }
        return rdirectionTriangles;
    }

    #region Helpers
    private Mesh FindTopoMesh(TopographySurface a)
    {
        // The geometry is read with default Options, and only its first Mesh is used.
        return a.get_Geometry(new Options()).
            FirstOrDefault(x => x is Mesh) as Mesh;
    }
    #endregion
    #region Rtree beasd sipmlifier
    private Dictionary<int, int> PopulateVertexMap(Mesh mesh, out int count)
    {
        Dictionary<int, int> res = new Dictionary<int, int>();
        IList<XYZ> iVertices = mesh.Vertices;
        RTree.RTree<VertexIndexItem> stree = new RTree.RTree<VertexIndexItem>();
        count = 0;

        // Vertex order matters: earlier vertices become the kept ones, and later nearby vertices
        // are redirected to them.
        for (int i = 0; i < iVertices.Count; i++)
        {
            XYZ v = iVertices[i];
            RTree.Rectangle vRect = RectFromPoint1(v);
            List<VertexIndexItem> vertices = stree.Intersects(vRect).Concat(stree.Intersects(vRect)).
                ToList();
            // Squares overlap when both the X and Y differences are at most _step; with step 1, a
            // vertex at (0.8, 0.3) maps to an already kept vertex at (0, 0).
            if (!CollectionHelper.IsNullOrEmpty(vertices))
                res.Add(i, vertices.First().Idx());
            else
            {
                VertexIndexItem vx = new VertexIndexItem(i);
                stree.Add(vRect, vx);
                res.Add(i, i);
                // Only kept vertices are counted, so count is the size of the simplified vertex
                // set.
                count++;
            }
        }
        return res;
    }

    private RTree.Rectangle RectFromPoint1(XYZ p)
    {
        float minx = (float)(p.X - _step * 0.5);
        float maxx = (float)(p.X + _step * 0.5);
        float miny = (float)(p.Y - _step * 0.5);
        float maxy = (float)(p.Y + _step * 0.5);
        // Z is ignored, because the third dimension always spans 0 to 1, so merging depends only
        // on X and Y; coordinates are narrowed to float.
        return new RTree.Rectangle(minx, miny, maxx, maxy, 0, 1);
    }

    /// <summary>
    /// Create topo
    /// </summary>
    /// <param name="vertices">topo坐标（所有mesh数据都一样）</param>
    /// <param name="redirect_tris">重定向后的Trianges</param>
    /// <returns></returns>
    private GeometryObject SimplifyFromPolyMesh(
        IList<XYZ> vertices, List<TriangleIndices> redirect_tris)
    {
        IList<TessellatedFace> tFaces = ConstructFaces(vertices, redirect_tris);
        return ConstructObject(tFaces);
    }
    #endregion
    #region Create TesselledShape "TessellatedShapeBuilder" by construct TessellatedFaces
    private GeometryObject ConstructObject(IList<TessellatedFace> tFaces)
    {
        TessellatedShapeBuilder tsBuilder = new TessellatedShapeBuilder();
        // The face set is opened as a solid set, and every triangle is added to that one set.
        tsBuilder.OpenConnectedFaceSet(true);
        foreach (TessellatedFace face in tFaces)
        {
            tsBuilder.AddFace(face);
        }
        tsBuilder.CloseConnectedFaceSet();
        tsBuilder.Target = TessellatedShapeBuilderTarget.Solid;
        // A solid is tried first; with the Salvage fallback other geometry may come back, and only
        // the first object is returned, or null if none.
        tsBuilder.Fallback = TessellatedShapeBuilderFallback.Salvage;
        tsBuilder.Build();
        TessellatedShapeBuilderResult result = tsBuilder.GetBuildResult();
        IList<GeometryObject> solids = result.GetGeometricalObjects();
        return solids.FirstOrDefault();
    }

    private IList<TessellatedFace> ConstructFaces(
        IList<XYZ> vertices, List<TriangleIndices> redirect_tris)
    {
        IList<TessellatedFace> tessfaces = redirect_tris.Select(t =>
        {
            return ConstructFace(t, vertices);
            
        }).ToList();
        return tessfaces;
    }
    private TessellatedFace ConstructFace(TriangleIndices t, IList<XYZ> vertices)
    {
        IList<int> newlist = t.GetIndexList();
        // Indices point into the original vertex list, so positions stay unchanged and only the
        // connectivity is simplified.
        List<XYZ> p = newlist.Select(x => vertices[x]).ToList();
        // InvalidElementId leaves the face without a material.
        return new TessellatedFace(p, ElementId.InvalidElementId);
    }
    #endregion

    private sealed partial class TriangleIndices
    {
        private readonly IList<int> _idx;

        public TriangleIndices(IList<int> a)
        {
            _idx = a;
        }
    }

    private sealed partial class VertexIndexItem
    {
        private readonly int _idx;

        public VertexIndexItem(int idx)
        {
            _idx = idx;
        }
    }
}
