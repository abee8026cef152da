/*
 * Simplifies a topography mesh by merging vertices that lie close together in plan and rebuilding
 * the surface from the triangles that remain. An R-tree maps each vertex to the first earlier kept
 * vertex whose tolerance square overlaps its own, or else keeps it. Triangles are renumbered
 * through that map, collapsed ones are dropped, and the rest go to a TessellatedShapeBuilder. The
 * integer overloads start the tolerance at 1 and double it until few enough vertices remain.
 */
using System.Collections.Generic;
using System.Linq;
using NordeZa.TopographyTools.TopoAnalyseToolsNS.TopoSimplifierNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RTree;

// ReSharper disable LoopCanBePartlyConvertedToQuery
// ReSharper disable ArrangeObjectCreationWhenTypeEvident
// ReSharper disable LoopCanBeConvertedToQuery

internal sealed partial class TopoSimplifier : ITopoSimplifier
{
    #region Fields

    /// <summary>
    /// Edge length of the square placed around each vertex. Every public call sets it before any
    /// mapping, and GetLimits reads it.
    /// </summary>
    private double _tolerance;

    #endregion

    #region API

    public GeometryObject Simplify(TopographySurface x, double y)
    {
        _tolerance = y;
        var topoMesh = GetTopoMesh(x);
        if (topoMesh is null)
        {
            return null;
        }

        int expectedNumVertices;
        var indexIdcs = GetIndexIdcs(topoMesh, out expectedNumVertices);
        var loops = GetLoops(topoMesh, indexIdcs);
        return GetGeo(topoMesh.Vertices, loops);
    }

    public GeometryObject Simplify(TopographySurface x, int y)
    {
        _tolerance = 1;
        var topoMesh = GetTopoMesh(x);
        return Simplify(topoMesh, y);
    }

    public GeometryObject Simplify(Mesh x, int y)
    {
        _tolerance = 1;
        if (x is null)
        {
            return null;
        }
        var indexIdcs = GetIndexIdcs(x, y);
        var loops = GetLoops(x, indexIdcs);
        return GetGeo(x.Vertices, loops);
    }

    #endregion

    #region Implementation

    private Dictionary<int, int> GetIndexIdcs(Mesh x, int y)
    {
        while (true)
        {
            var indexIdcs = GetIndexIdcs(x, out int expectedNumVertices);
            // The loop stops only once the kept count is below y. For y=500, counts of 1200 at
            // tolerance 1, 700 at 2 and 400 at 4 end it with tolerance 4.
            if(expectedNumVertices < y)
            {
                return indexIdcs;
            }

            _tolerance *= 2;
        }
    }

    private List<TriangleIndices> GetLoops(Mesh x, Dictionary<int, int> y)
    {
        var loops = new List<TriangleIndices>();
        for (var i = 0; i < x.NumTriangles; i++)
        {
            var triangle = x.get_Triangle(i);
            // A triangle (4, 7, 9) that maps to (2, 2, 9) has only two distinct corners and is
            // skipped.
            var loop = Enumerable.Range(0, 3).Select(triangle.get_Index).Select(index => y[(int)index]).Distinct().ToList();
            if (loop.Count() != 3)
            {
                continue;
            }
            loops.Add(new TriangleIndices(loop));
        }

        return loops;
    }

    private Mesh GetTopoMesh(TopographySurface x)
    {
        // Uses default Options and no transform, so the mesh stays in the surface's own
        // coordinates. Returns null when there is no mesh.
        return x.get_Geometry(new Options()).FirstOrDefault(y => y is Mesh) as Mesh;
    }

    private Dictionary<int, int> GetIndexIdcs(Mesh x, out int y)
    {
        var indexIdcs = new Dictionary<int, int>();
        var tree = new RTree<VertexNode>();
        var vertices = x.Vertices;
        y = 0;
        for (var i = 0; i < vertices.Count; i++)
        {
            var vertex = vertices[i];
            var threeDCuboid = GetLimits(vertex);
            var vertices_physical = tree.Intersects(threeDCuboid);
            var vertices_virtual = tree.Intersects(threeDCuboid);
            
            // Both queries use the same square, so the combined list repeats the same hits, and
            // First() takes a hit from the first query.
            var vertices_combined = vertices_physical.Concat(vertices_virtual).ToList();
            
            if (CollectionHelpers.Any(vertices_combined))
            {
                // Merged vertices never enter the tree, so a mapping always points at a kept
                // vertex and never chains. With tolerance 1, a kept vertex at (0, 0) spans
                // -0.5..0.5. One at (0.8, 0.3) spans 0.3..1.3 in X and -0.2..0.8 in Y, so it
                // overlaps and maps to the first.
                indexIdcs.Add(i, vertices_combined.First().GetIndex());
                continue;
            }

            var node = new VertexNode(i);
            tree.Add(threeDCuboid, node);
            indexIdcs.Add(i, i);
            // Counts kept vertices. The integer overloads compare this count against their limit.
            y++;
        }

        return indexIdcs;
    }

    private RTree.Rectangle GetLimits(XYZ x)
    {
        var xmin = (float)(x.X - _tolerance * 0.5);
        var xmax = (float)(x.X + _tolerance * 0.5);
        var ymin = (float)(x.Y - _tolerance * 0.5);
        var ymax = (float)(x.Y + _tolerance * 0.5);
        // Every square gets the same Z range of 0 to 1, so height never separates vertices and
        // merging is by plan position only.
        return new RTree.Rectangle(xmin, ymin, xmax, ymax, 0, 1);
    }

    private GeometryObject GetGeo(IList<XYZ> vertices, List<TriangleIndices> loops)
    {
        IList<TessellatedFace> faces = GetFaces(vertices, loops);
        return GetBuildResult(faces);
    }

    private GeometryObject GetBuildResult(IList<TessellatedFace> faces)
    {
        var tsb = new TessellatedShapeBuilder();
        tsb.OpenConnectedFaceSet(true);
        foreach (var face in faces)
        {
            tsb.AddFace(face);
        }
        tsb.CloseConnectedFaceSet();
        tsb.Target = TessellatedShapeBuilderTarget.AnyGeometry;
        // Together with AnyGeometry, Salvage accepts a result other than a closed solid. Only the
        // first object, or null, is returned.
        tsb.Fallback = TessellatedShapeBuilderFallback.Salvage;
        tsb.Build();
        return tsb.GetBuildResult().GetGeometricalObjects().FirstOrDefault();
    }

    private IList<TessellatedFace> GetFaces(IList<XYZ> vertices, List<TriangleIndices> loops)
    {
        return loops.Select(loop => GetFace(vertices, loop)).ToList();
    }

    private TessellatedFace GetFace(IList<XYZ> vertices, TriangleIndices loop)
    {
        // Positions come from the kept vertices, so merged points move onto the kept vertex they
        // mapped to.
        var vertices_0 = loop.GetIndices().Select(i => vertices[i]).ToList();
        return new TessellatedFace(vertices_0, ElementId.InvalidElementId);
    }

    #endregion

    #region Classes

    private sealed partial class VertexNode
    {
        private readonly int _Idx;
    
        public VertexNode(int x)
        {
            _Idx = x;
        }

        public int GetIndex() => _Idx;
    }

    private sealed partial class TriangleIndices
    {
        private readonly IList<int> _indices;

        public TriangleIndices(IList<int> x)
        {
            _indices = x;
        }

        public IList<int> GetIndices() => _indices;
    }

    #endregion

}
