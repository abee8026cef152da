/*
 * Reduces a topography surface's mesh by snapping vertices to representatives chosen through
 * square XY cells, then rebuilds a Revit mesh from the triangles that remain. MergeVertices maps
 * every vertex index to a representative index. BuildTriangles remaps each triangle and drops
 * collapsed ones, and BuildGeometry builds faces from the original vertex positions. The cellSize
 * field is shared state: one overload fixes it, while the others start at 1 and let FindVertexMap
 * double it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographySimplifier : UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSimplifierNS.ITopoSimplifier
{
    private double cellSize;
    public TopographySimplifier()
    {
    }
    public GeometryObject Simplify(TopographySurface surface, double size)
    {
        cellSize = size;
        Mesh mesh;
        Dictionary<int, int> vertexMap;
        List<TopographySimplifier.Triangle> triangles;
        int count;
        mesh = GetMesh(surface);
        // A surface whose geometry holds no Mesh yields null.
        if (mesh == null)
        {
            return null;
        }
        vertexMap = MergeVertices(mesh, out count);
        triangles = BuildTriangles(mesh, vertexMap);
        return BuildGeometry(mesh.Vertices, triangles);
    }
    public GeometryObject Simplify(TopographySurface surface, int maxVertexCount)
    {
        cellSize = 1d;
        Mesh mesh = GetMesh(surface);
        return Simplify(mesh, maxVertexCount);
    }
    public GeometryObject Simplify(Mesh mesh, int maxVertexCount)
    {
        cellSize = 1d;
        Dictionary<int, int> dictionary;
        List<TopographySimplifier.Triangle> triangles;
        if (mesh == null)
        {
            return null;
        }
        dictionary = FindVertexMap(mesh, maxVertexCount);
        triangles = BuildTriangles(mesh, dictionary);
        // At a coarse cell size every triangle can collapse. If CollectionHelper.bhg rejects the
        // list, null is returned.
        if (CollectionHelper.bhg<TopographySimplifier.Triangle>(triangles) == false)
        {
            return null;
        }
        return BuildGeometry(mesh.Vertices, triangles);
    }
    /// <summary>
    /// For example, with 1000 vertices and a limit of 300, cellSize runs 1, 2, 4 and so on. Each
    /// pass rebuilds the whole map, and the loop stops at the first size whose representative count
    /// is below 300.
    /// </summary>
    private Dictionary<int, int> FindVertexMap(Mesh mesh, int maxVertexCount)
    {
        Dictionary<int, int> numDic;
        while (true)
        {
            int count;
            numDic = MergeVertices(mesh, out count);
            if (count < maxVertexCount)
            {
                break;
            }
            cellSize *= 2;
        }
        return numDic;
    }
    private List<TopographySimplifier.Triangle> BuildTriangles(Mesh mesh, Dictionary<int, int> vertexMap)
    {
        int num;
        List<int> nums;
        List<TopographySimplifier.Triangle> triangles;
        triangles = new List<TopographySimplifier.Triangle>();
        for (num = 0; num < mesh.NumTriangles; num++)
        {
            MeshTriangle triangle = mesh.get_Triangle(num);
            // vertexMap has a key for every vertex index, so the lookup cannot miss. Distinct
            // removes merged corners: corners 4, 5, 9 mapped to 4, 4, 9 leave two indices, and the
            // triangle is dropped.
            nums = (Enumerable.Range(0, 3).Select<int, uint>((int index) => triangle.get_Index(index))
                .Select<uint, int>((uint iInt) => vertexMap[(int)iInt])).Distinct<int>().ToList<int>();
            if (nums.Count<int>() == 3)
            {
                triangles.Add(new TopographySimplifier.Triangle(nums));
            }
        }
        return triangles;
    }
    private Mesh GetMesh(TopographySurface surface)
    {
        return surface.get_Geometry(new Options()).FirstOrDefault<GeometryObject>(
            gObj => gObj is Mesh) as Mesh;
    }
    private Dictionary<int, int> MergeVertices(Mesh mesh, out int count)
    {
        Dictionary<int, int> numDic;
        int num;
        RTree.RTree<TopographySimplifier.VertexIndexEntry> tree;
        List<TopographySimplifier.VertexIndexEntry> tLives;
        RTree.Rectangle tRec;
        IList<XYZ> xYZ = mesh.Vertices;
        numDic = new Dictionary<int, int>();
        count = 0;
        tree = new RTree.RTree<TopographySimplifier.VertexIndexEntry>();
        // Vertices are visited in index order, so the first vertex seen in an area becomes its
        // representative and later neighbours map to it.
        for (num = 0; num < xYZ.Count; num++)
        {
            XYZ item = xYZ[num];
            tRec = GetCell(item);
            tLives = tree.Intersects(tRec).Concat(tree.Intersects(tRec))
                .ToList<TopographySimplifier.VertexIndexEntry>();
            // Two cells intersect when their centres lie within cellSize of each other in both X
            // and Y. With cellSize 1, a representative at (0,0) absorbs (0.8,-0.5) but not
            // (1.5,0).
            if (CollectionHelper.bhg<TopographySimplifier.VertexIndexEntry>(tLives))
            {
                numDic.Add(num, tLives.First<TopographySimplifier.VertexIndexEntry>().
                    GetIndex());
                continue;
            }
            TopographySimplifier.VertexIndexEntry entry = new TopographySimplifier.VertexIndexEntry(num);
            tree.Add(tRec, entry);
            // A new representative maps to itself and raises count, the value FindVertexMap
            // compares with the limit.
            numDic.Add(num, num);
            count += 1;
        }
        return numDic;
    }
    private RTree.Rectangle GetCell(XYZ point)
    {
        float sizeFL;
        float number;
        float numberFL;
        float num;
        sizeFL = (float)(point.X - cellSize * 0.5);
        number = (float)(point.X + cellSize * 0.5);
        numberFL = (float)(point.Y - cellSize * 0.5);
        num = (float)(point.Y + cellSize * 0.5);
        // Z is fixed at 0 to 1 for every cell, so elevation plays no part in merging.
        return new RTree.Rectangle(sizeFL, numberFL, number, num, 0, 1);
    }
    /// <summary>
    /// Triangles keep original vertex indices, so each representative keeps its exact position and
    /// merged vertices simply disappear.
    /// </summary>
    private GeometryObject BuildGeometry(IList<XYZ> points, List<TopographySimplifier.Triangle> triangles)
    {
        IList<TessellatedFace> tessFaces;
        tessFaces = this.CreateFaces(points, triangles);
        return BuildMesh(tessFaces);
    }
    private GeometryObject BuildMesh(IList<TessellatedFace> faces)
    {
        TessellatedShapeBuilder tessellatedShapeBuilder;
        tessellatedShapeBuilder = new TessellatedShapeBuilder();
        tessellatedShapeBuilder.OpenConnectedFaceSet(true);
        foreach (TessellatedFace tessellatedFace in faces)
        {
            tessellatedShapeBuilder.AddFace(tessellatedFace);
        }
        tessellatedShapeBuilder.CloseConnectedFaceSet();
        tessellatedShapeBuilder.Target = TessellatedShapeBuilderTarget.Mesh;
        tessellatedShapeBuilder.Fallback = TessellatedShapeBuilderFallback.Abort;
        tessellatedShapeBuilder.Build();
        // FirstOrDefault returns null when the builder produces no object.
        return tessellatedShapeBuilder.GetBuildResult()
            .GetGeometricalObjects().FirstOrDefault();
    }
    private IList<TessellatedFace> CreateFaces(IList<XYZ> points, List<TopographySimplifier.Triangle> triangles)
    {
        return (
            from triangle in triangles
            select this.CreateFace(triangle, points))
            .ToList();
    }
    private TessellatedFace CreateFace(TopographySimplifier.Triangle triangle, IList<XYZ> points)
    {
        return new TessellatedFace((
            from index in triangle.GetIndices()
            select points[index])
            .ToList<XYZ>(), ElementId.InvalidElementId);
    }

    /// <summary>
    /// Holds the three distinct representative indices of one surviving triangle, in corner order.
    /// </summary>
    private sealed class Triangle
    {
        private readonly IList<int> indices;
        public Triangle(IList<int> indices)
        {
            this.indices = indices;
        }
        public IList<int> GetIndices()
        {
            return indices;
        }
    }

    /// <summary>
    /// R-tree payload that records which vertex index a stored cell belongs to.
    /// </summary>
    private sealed class VertexIndexEntry
    {
        private readonly int index;
        public VertexIndexEntry(int index)
        {
            this.index = index;
        }
        public int GetIndex()
        {
            return index;
        }
    }
}
