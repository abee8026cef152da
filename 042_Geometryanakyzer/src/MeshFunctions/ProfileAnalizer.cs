/*
 * Extracts the upward-facing part of a Revit Solid or Mesh and rebuilds it as a Revit mesh. The
 * constructor keeps whichever of the two the geometry object is. FindTopTriangles then reads
 * triangles from it, either by triangulating every solid face or by reading the mesh directly, and
 * keeps those whose computed normal points upward. GetTopProfile passes those triangles to
 * BuildMeshFromTriangels, which rebuilds them with TessellatedShapeBuilder. If that build yields
 * no Mesh, DrawTriangles writes the triangle edges into the document as a DirectShape, inside its
 * own transaction. ToDMesh3 and ToRevitMesh convert between Revit triangles and a g3 DMesh3;
 * ToDMesh3 takes positions, indices and normals from the stored mesh, so it applies only when the
 * input is a Mesh.
 */
using g3;

using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace Geometryanakyzer.MeshFunctions;

public class ProfileAnalizer
{
    /// <summary>
    /// Set only when the constructor receives a Mesh; GetMeshTringles and ToDMesh3 dereference it.
    /// </summary>
    private Mesh _mesh;
    /// <summary>
    /// Set only when the constructor receives a Solid; GetSolidTriangles dereferences it.
    /// </summary>
    private Solid _solid;
    private Document _doc;
    private GeometryObject _geometryObject;
    /// <summary>
    /// Multiplies the triangle count in ToDMesh3; at 1 the reduction target equals the count
    /// already present.
    /// </summary>
    private const double REDUCR_COEFICIENT = 1;
    /// <summary>
    /// Default values, replaced by the constructor arguments.
    /// </summary>
    private double _sideTolerance = 1.MmToFoots();
    private double _topTolerance = 3.MmToFoots();
    
    public ProfileAnalizer(Document doc, GeometryObject geometryObject, double sideTolerance, double topTolerance) 
    {
        _doc  = doc;
        var h = geometryObject as Solid;
        bool s = h != null;

        _geometryObject = geometryObject;
        _sideTolerance = sideTolerance;
        _topTolerance = topTolerance;

        if(s) 
        { 
            _solid = h;
        }

        // Any other geometry type leaves both _solid and _mesh null, and FindTopTriangles then
        // returns an empty list.
        if (geometryObject is not Mesh mesh) return;
        
        _mesh = mesh;
    }

    public Mesh GetTopProfile()
    {
        var triangles = FindTopTriangles();
        
        var highestTriangle = FindHighestTriangle(triangles);
        
        var r = BuildMeshFromTriangels(triangles);

        // With no vertex above FindHighestTriangle's starting height, the built mesh is returned
        // directly; otherwise the highest triangle's vertices are gathered into local lists and
        // the same r is returned.
        if (highestTriangle == null) return r;

        var newVertices = new List<XYZ>();
        var topTriangles = new List<MeshTriangle>();

        AddTrianleVertices(highestTriangle, newVertices);
        topTriangles.Add(highestTriangle);

        return r;
    }

    public DirectShape DrawTriangles(List<MeshTriangle> triangles)
    {
        var loops = new List<GeometryObject>();

        // Opens and commits its own transaction, so it cannot run while another transaction on
        // _doc is open.
        Transaction transaction = new Transaction(_doc);
        transaction.Start("Draw Top Triangles");
        DirectShape ds =
            DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));

        {
            foreach (var triangle in triangles)
            {
                XYZ a;
                XYZ b;
                XYZ c;

                a = triangle.get_Vertex(0);
                b = triangle.get_Vertex(1);
                c = triangle.get_Vertex(2);
                loops.Add(Line.CreateBound(a, b));
                loops.Add(Line.CreateBound(b, c));
                // Each triangle adds three separate lines, so an edge shared by two triangles is
                // drawn twice.
                loops.Add(Line.CreateBound(a, c));
            }

            ds.SetShape(loops);
        }
        transaction.Commit();
        
        return ds;
    }

    private Mesh BuildMeshFromTriangels(List<MeshTriangle> triangles)
    {
        try
        {
            var faces = new List<TessellatedFace>();

            foreach (var vertexIndex in triangles)
            {
                // Vertices are copied in index order 0, 1, 2, which keeps each triangle's winding.
                List<XYZ> doVert = Enumerable.Range(0, 3)
                    .Select(x => vertexIndex.get_Vertex(x)).ToList();
                var face =
                    new TessellatedFace(doVert, ElementId.InvalidElementId);
                faces.Add(face);
            }

            // Abort stops the builder from falling back to another geometry kind when the mesh
            // target cannot be met.
            TessellatedShapeBuilder builder = new TessellatedShapeBuilder
                { Fallback = TessellatedShapeBuilderFallback.Abort, Target = TessellatedShapeBuilderTarget.Mesh };

            builder.OpenConnectedFaceSet(true);

            foreach (TessellatedFace face in faces)
            {
                builder.AddFace(face);
            }

            builder.CloseConnectedFaceSet();
            builder.Build();

            TessellatedShapeBuilderResult result = builder.GetBuildResult();
            var outcome = result.Outcome;
            // Only a Sheet or Mesh outcome is accepted, which fits an open top surface. Any other
            // outcome, or an exception, falls through to null.
            var success = outcome.Equals(TessellatedShapeBuilderOutcome.Sheet)
                          || outcome.Equals(TessellatedShapeBuilderOutcome.Mesh);
            if (success)
            {
                var mesh = result.GetGeometricalObjects().First() as Mesh;
                // When the first object is not a Mesh, the triangles are drawn into the document
                // as lines and null is still returned.
                if (mesh == null) DrawTriangles(triangles);
                return mesh;
            }
        }
        catch (Exception ex)
        {
            // The message is discarded, so any failure, including one inside DrawTriangles, ends
            // in the null below.
            var error = ex.Message;
        }
        return null;
    }
        
    private List<MeshTriangle> GetMeshTringles()
    {
        var result = new List<MeshTriangle>();

        for (var i = 0; i < _mesh.NumTriangles; i++)
        {
            var triangle = _mesh.get_Triangle(i);
            result.Add(triangle);
        }

        return result;
    }

    private List<MeshTriangle> GetSolidTriangles()
    {
        var result = new List<MeshTriangle>();

        foreach (Face f in _solid.Faces)
        {
            // Each face is triangulated on its own, so these triangles' indices refer to that
            // face's mesh, not to a shared vertex list.
            var meshTriangle = f.Triangulate();

            for (var i = 0; i < meshTriangle.NumTriangles; i++)
            {
                var triangle = meshTriangle.get_Triangle(i);
                result.Add(triangle);
            }
        }

        return result;
    }

    private List<MeshTriangle> GetNeighbors(List<MeshTriangle> allTriangles, List<MeshTriangle> selectedTriangles)
    {
        var result = new List<MeshTriangle>();

        foreach (var otherTriangle in allTriangles)
        {
            if(selectedTriangles.Any(x => x.Equals(otherTriangle))) continue;

            foreach (var s in selectedTriangles)
            {
                var edge = SharesEdge(s, otherTriangle);

                if (!edge) continue;

                // A triangle is added once per selected triangle it touches, so one bordering two
                // selected triangles appears twice.
                result.Add(otherTriangle);
            }
        }

        return result;
    }
        
    private List<XYZ> GetTrianleVertices(MeshTriangle triangle)
    {
        List<XYZ> result;

        // The result holds the vertices in index order 0, 1, 2, whatever the local names suggest.
        var vertexA = triangle.get_Vertex(1);
        var vertexB = triangle.get_Vertex(0);
        var vertexC = triangle.get_Vertex(2);

        result = new List<XYZ>();
        result.Add(vertexB);
        result.Add(vertexA);
        result.Add(vertexC);

        return result;
    }

    private void AddTrianleVertices(MeshTriangle triangle, List<XYZ> vertices)
    {
        // Contains uses the list's default equality, not the IsAlmostEqualTo tolerance used in
        // SharesEdge and ToDMesh3.
        if(!vertices.Contains(triangle.get_Vertex(0))) vertices.Add(triangle.get_Vertex(0));
        if(!vertices.Contains(triangle.get_Vertex(1))) vertices.Add(triangle.get_Vertex(1));
        if(!vertices.Contains(triangle.get_Vertex(2))) vertices.Add(triangle.get_Vertex(2));
    }

    public List<MeshTriangle> FindTopTriangles()
    {
        var accessableTriangles = new List<MeshTriangle>();

        var solid = _geometryObject as Solid;
        var solidIsNull = solid != null;

        // The flag is true exactly when the geometry is a Solid; a geometry that is neither Solid
        // nor Mesh leaves the list empty.
        if(solidIsNull){ accessableTriangles = GetSolidTriangles(); }
        else
        {
            switch (_geometryObject)
            {
                case Mesh mesh:{ accessableTriangles = GetMeshTringles(); break; }    
            }
        }

        var candidates = accessableTriangles.Where(triangle =>
            {
                var normal = CalculateNormal(triangle);
                // The normal has unit length, so Z is the cosine of its angle from vertical: an
                // up-facing horizontal triangle gives 1, a vertical one 0, and a downward-facing
                // one a negative value.
                return normal.Z > 2.MmToFoots();
            }).ToList();

        return candidates;
    }

    private DMesh3 ToDMesh3(List<MeshTriangle> triangles)
    {
        var dMesh = new DMesh3();
        var indexMap = new Dictionary<int, int>();
        var triangleVertices = new List<XYZ>();

        foreach (var triangle in triangles)
        {
            for (var i = 0; i < 3; i++)
            {
                var vertex = triangle.get_Vertex(i);

                // Deduplicates with a tolerance by scanning the whole list for every vertex, so
                // the cost grows with the square of the vertex count.
                if (!triangleVertices.Any(x => x.IsAlmostEqualTo(vertex))) triangleVertices.Add(vertex);
            }
        }

        // Mesh vertices near any triangle vertex are appended in mesh order, and each mesh index
        // is mapped to its new DMesh3 id.
        for (var i = 0; i < _mesh.Vertices.Count; i++)
        {
            var vertex = _mesh.Vertices[i];
            var normal = _mesh.GetNormal(i);
            var isUsed = triangleVertices.Any(x => x.IsAlmostEqualTo(vertex));

            if (!isUsed) continue;

            var vertexInfo = new NewVertexInfo
            {
                v = new Vector3d(vertex.X, vertex.Y, vertex.Z),
                n = new Vector3f(normal.X, normal.Y, normal.Z)
            };
            var vertexId = dMesh.AppendVertex(vertexInfo);
            indexMap.Add(i, vertexId);
        }

        foreach (var triangle in triangles)
        {
            // The triangles must come from _mesh; an index with no mapped vertex, such as one from
            // GetSolidTriangles, makes the dictionary throw KeyNotFoundException.
            var a = indexMap[(int)triangle.get_Index(0)];
            var b = indexMap[(int)triangle.get_Index(1)];
            var c = indexMap[(int)triangle.get_Index(2)];

            dMesh.AppendTriangle(a, b, c);
        }

        var reducer = new Reducer(dMesh);
        // With a coefficient of 1, 120 triangles gives round(120 * 1) = 120, so the target equals
        // the current count.
        var targetCount = (int)Math.Round(dMesh.TriangleCount * REDUCR_COEFICIENT);
        reducer.ReduceToTriangleCount(targetCount);

        return reducer.Mesh;
    }

    private XYZ Vector3dToPoint(Vector3d vector3d)
    {
        var point = new XYZ(vector3d.x, vector3d.y, vector3d.z);

        return point;
    }

    private Mesh ToRevitMesh(DMesh3 dmesh3)
    {
        try
        {
            var faces = new List<TessellatedFace>();

            foreach (Index3i triangle in dmesh3.Triangles())
            {
                var a = dmesh3.GetVertex(triangle.a);
                var b = dmesh3.GetVertex(triangle.b);
                var c = dmesh3.GetVertex(triangle.c);

                var points = new List<XYZ> { Vector3dToPoint(a), Vector3dToPoint(b), Vector3dToPoint(c) };
                var face = new TessellatedFace(points, ElementId.InvalidElementId);
                faces.Add(face);
            }

            // Targets a solid but accepts only a Sheet outcome; every other outcome, and any
            // exception, returns null.
            TessellatedShapeBuilder builder = new TessellatedShapeBuilder
                { Fallback = TessellatedShapeBuilderFallback.Abort, Target = TessellatedShapeBuilderTarget.Solid };

            builder.OpenConnectedFaceSet(true);

            foreach (TessellatedFace face in faces)
            {
                builder.AddFace(face);
            }

            builder.CloseConnectedFaceSet();
            builder.Build();

            TessellatedShapeBuilderResult result = builder.GetBuildResult();
            var outcome = result.Outcome;
            var success = outcome.Equals(TessellatedShapeBuilderOutcome.Sheet);
            if (success)
            {
                var mesh = result.GetGeometricalObjects().First() as Mesh;
                return mesh;
            }
        }
        catch (Exception ex)
        {
            var error = ex.Message;
        }
        return null;
    }

    private XYZ CalculateNormal(MeshTriangle triangle)
    {
        XYZ normal;

        var vertexB = triangle.get_Vertex(1);
        var vertexA = triangle.get_Vertex(0);
        var vertexC = triangle.get_Vertex(2);

        // For vertices (0,0,0), (1,0,0), (0,1,0) the edges are (1,0,0) and (0,1,0), and their
        // cross product is (0,0,1); listing the vertices in reverse gives (0,0,-1).
        var bVecotr = vertexB - vertexA;
        var cVector = vertexC - vertexA;
 
        normal = bVecotr.CrossProduct(cVector).Normalize();

        return normal;
    }

    private bool SharesEdge(MeshTriangle triangle1, MeshTriangle triangle2)
    {
        var sharedVertices = 0;
        for (var i = 0; i < 3; i++)
        {
            var vertex1 = triangle1.get_Vertex(i);
            for (var j = 0; j < 3; j++)
            {
                var vertex2 = triangle2.get_Vertex(j);

                if (vertex1.IsAlmostEqualTo(vertex2))
                {
                    sharedVertices++;
                    // Triangles (A,B,C) and (B,C,D) match on B and C and return true; a single
                    // shared corner returns false.
                    if (sharedVertices == 2)
                        return true;
                }
            }
        }

        return false;
    }

    public MeshTriangle FindHighestTriangle(List<MeshTriangle> triangles)
    {
        MeshTriangle highestTriangle = null;
        // Only vertices strictly above 0.001 count, so if every vertex lies at or below that
        // height the method returns null; on equal heights the first triangle found is kept.
        var highestZ = 0.001;

        foreach (var triangle in triangles)
        {
            for (var i = 0; i < 3; i++)
            {
                if (triangle.get_Vertex(i).Z <= highestZ) continue;
                
                highestZ = triangle.get_Vertex(i).Z;
                highestTriangle = triangle;
            }
        }

        return highestTriangle;
    }
    
}
