/*
 * Wraps one triangle of a g3 DMesh3 as Revit geometry: its vertices as XYZ, normal, centroid,
 * lowest and highest vertex, height, edge neighbours and all vertex-sharing neighbours, read in
 * the constructor. Lists of TriangleData passed in are indexed by mesh triangle id, so Index must
 * match the position in that list. The methods answer neighbour questions (shared edge, local
 * minimum, lowest edge), move vertices to a split height, draw the outline as model lines, and
 * clip the triangle against a Revit solid, returning the result as TriangleData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using g3;
using MainLogic.GeometryConversion;
using PluginLib.Creators;
using PluginLib.Extensions;
using PluginLib.Utils;

namespace MainLogic.Pound;

public class TriangleData
{
    private readonly DMesh3 _mesh;
    private readonly List<int> _neighbours1;
    private readonly Index3i _triangle;
    private Line? _curve;
    private Solid? _solid;
    private int[]? _neibours;
    private Index3i _neiboursI;

    public TriangleData(int i, DMesh3 mesh)
    {
        Index = i;
        _mesh = mesh;

        _triangle = mesh.GetTriangle(i);

        Points = new List<XYZ>();
        foreach (var vertex in _triangle.array)
        {
            var v = _mesh.GetVertex(vertex).ToXYZ();
            Points.Add(v);
        }

        Normal = mesh.GetTriNormal(Index).ToXYZ();
        // Sorting by Z makes Min the lowest vertex and Max the highest; OrderBy is stable, so ties
        // keep mesh order.
        var orderedEnumerable = Points.OrderBy(a => a.Z).ToList();
        Min = orderedEnumerable.First();
        Max = orderedEnumerable.LastOrDefault();
        Heigth = Max.Z - Min.Z;
        // The three edge-adjacent triangle ids, with -1 where an edge lies on the boundary.
        NeiboursI = _mesh.GetTriNeighbourTris(Index);
        Centroid = _mesh.GetTriCentroid(Index).ToXYZ();
        _neighbours1 = new List<int>();
        // Collects both triangles of every edge around each vertex, so Neibours also holds
        // triangles that touch only at a corner.
        foreach (var vertex in _triangle.array)
        foreach (var m1 in _mesh.VtxEdgesItr(vertex))
        {
            var edge = _mesh.GetEdgeT(m1);
            _neighbours1.AddRange(edge.array);
        }

        // Removes itself and the -1 of boundary edges, and drops duplicates coming from shared
        // edges.
        Neibours = _neighbours1.Distinct().Where(a => a != Index).Where(a => a > -1).ToArray();
    }

    public int[] Neibours
    {
        get => _neibours;
        set => _neibours = value;
    }

    public Index3i NeiboursI
    {
        get => _neiboursI;
        set => _neiboursI = value;
    }

    public XYZ Max { get; set; }

    public XYZ Normal { get; set; }
    public XYZ Min { get; set; }

    public List<XYZ> Points { get; set; }


    /// <summary>
    /// Порядковый номер в массиве всех треугольников
    /// </summary>
    public int Index { get; set; }

    public bool InPound { get; set; }

    public XYZ Centroid { get; set; }
    public double Heigth { get; set; }


    private IEnumerable<TriangleData> GetNeighbours(List<TriangleData> triangleDatas)
    {
        // Looks up by mesh id, so triangleDatas must be indexed by triangle id.
        foreach (var neibour in _neibours) yield return triangleDatas[neibour];
    }

    private XYZ GetVertex(int i, double minSplitZ)
    {
        var out1 = _mesh.GetVertex(i).ToXYZ();
        // Vertices at or below the split height stay where they are.
        if (out1.Z <= minSplitZ) return out1;
        var lineToWall = GetLineToWall(i, minSplitZ);
        // Without an edge leading down to the split height, the vertex is left unchanged.
        if (lineToWall == null) return out1;

        out1 = out1.UpTo(minSplitZ);
        var plane = Plane.CreateByNormalAndOrigin(Normal, Centroid);

        // Projects the raised point onto the triangle's plane, then onto the plane through the
        // edge start spanned by the edge direction and the normal.
        out1 = Plane.CreateByOriginAndBasis(lineToWall.GetEndPoint(0),
            lineToWall.Direction(), Normal).GetProjectPoint(plane.GetProjectPoint(out1));


        return out1;
    }

    private Line? GetLineToWall(int vertexIndex, double minSplitZ)
    {
        return _mesh.GetTriEdges(Index).array.Select(a => GetJoinedEdge(a, vertexIndex, minSplitZ))
            .FirstOrDefault(a => a != null);
    }

    private Line? GetJoinedEdge(int edgeIndex, int vertexIndex, double v)
    {
        var edgeVertices = _mesh.GetEdgeV(edgeIndex);
        // The edge must contain the vertex and have an endpoint at or below v. When called from
        // GetVertex the vertex itself is above v, so the low endpoint is the other one.
        if (edgeVertices.array.Contains(vertexIndex) &&
            edgeVertices.array.Select(a => _mesh.GetVertex(a)).Any(a => a.z <= v))
            return Line.CreateBound(_mesh.GetVertex(edgeVertices.array[0]).ToXYZ(),
                _mesh.GetVertex(edgeVertices.array[1]).ToXYZ());

        return null;
    }

    public List<(Vector3d, int)> GetVertices()
    {
        return _triangle.array.Select(a => (_mesh.GetVertex(a), a)).ToList();
    }

    public override bool Equals(object? obj)
    {
        // Equality goes by Index only, so triangles from different meshes with the same id compare
        // equal.
        if (obj is TriangleData triangleData) return Index == triangleData.Index;
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return _triangle.GetHashCode();
    }


    public bool IsLocalMin(List<TriangleData> triangleDatas)
    {
        // Neighbours of neighbours, without duplicates or itself, reduced to their lowest Z. If
        // there are none, Min() throws InvalidOperationException.
        var min = GetNeighbours(triangleDatas).SelectMany(a => a.GetNeighbours(triangleDatas))
            .DistinctT(a => a.Index)
            .Where(x => x.Index != Index)
            .Select(a => a.Min.Z)
            .Min();
        // Ties count as a minimum; for example, 1.0 against a ring minimum of 1.0 returns true.
        return Min.Z <= min; 
    }

    public Line? GetCommonEdge(TriangleData tr2)
    {
        // Shared mesh vertex ids: two of them make the common edge, and fewer give null.
        var commonPoints = tr2._triangle.array.Where(a => _triangle.array.Contains(a)).ToList();

        return commonPoints.Count < 2 ? null : Line.CreateBound(_mesh.GetVertex(commonPoints[0]).ToXYZ(),
            _mesh.GetVertex(commonPoints[1]).ToXYZ());
    }

    public void ReduceTo(double minSplitZ)
    {
        // Points is replaced, but Min, Max and Heigth keep their earlier values.
        var reduced = _triangle.array.Select(a => GetVertex(a, minSplitZ)).ToList();
        Points = reduced;
    }

    public void DrowTriangle()
    {
        for (int i = 0; i < Points.Count; i++)
        {
            XYZ p = Points[i];
            // The last vertex joins back to the first to close the outline.
            XYZ p1 = i == Points.Count - 1 ? Points[0] : Points[i + 1];
            CurveCreator.CreateModelLine(Line.CreateBound(p, p1));
        }
    }

    public bool OnMinEdge(XYZ tr1Min)
    {
        if (_curve == null)
        {
            // The two lowest vertices form the lowest edge; it is built once and kept even if
            // Points later changes.
            var pointsOrdered = Points.OrderBy(a => a.Z).ToArray();
            _curve = Line.CreateBound(pointsOrdered[0], pointsOrdered[1]);
        }

        var b = _curve.HaveSameEndpoint(tr1Min);
        return b;
    }

    public List<TriangleData> Boolean(Solid lidMesh)
    {
        // The extrusion is built once and reused for later cuts.
        _solid ??= CreateSolid(this);


        // Subtracts the lid box, keeps the first planar face whose normal matches this triangle's
        // normal, then triangulates it and converts it back to triangles. If no face matches,
        // Triangulate is called on null and throws, which ProcessPound logs.
        return MeshHelper.ToMesh(BooleanOperationsUtils
                .ExecuteBooleanOperation(_solid, lidMesh, BooleanOperationsType.Difference).Faces.OfType<PlanarFace>()
                .FirstOrDefault(f => f.FaceNormal.IsAlmostEqualTo(Normal)).Triangulate()!)
            .GetTriangles();
    }

    public static Solid CreateSolid(TriangleData tr)
    {
        var curves = new List<Curve>
        {
            Line.CreateBound(tr.Points[0], tr.Points[1]),
            Line.CreateBound(tr.Points[1], tr.Points[2]),
            Line.CreateBound(tr.Points[2], tr.Points[0])
        };
        var curveLoops = new List<CurveLoop>();
        curveLoops.Add(CurveLoop.Create(curves));
        // The triangle is extruded downward by its own height. A flat face is extruded by the
        // length of its longest edge.
        var dirZ = XYZ.BasisZ.Negate();
        var distance = tr.Heigth > 0 ? tr.Heigth : curves.Max(c => c.Length);
        return GeometryCreationUtilities
            .CreateExtrusionGeometry(curveLoops, dirZ, distance);
    }
}
