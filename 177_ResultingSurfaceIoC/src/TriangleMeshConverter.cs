/*
 * Converts triangles between the tool's own triangle type and Revit geometry. Mesh triangles and
 * meshes are read vertex by vertex into SurfaceTriangle objects, and triangles are turned into
 * Revit meshes or per-triangle tessellated geometry. Building a single mesh first tries
 * TessellatedShapeBuilder. When that gives null and the version number is from 2020 to 2024, it
 * creates a TopographySurface inside a transaction or subtransaction, takes its mesh geometry,
 * then rolls back. Equal points shared between triangles are indexed once, so facets refer to
 * common vertices.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TriangleMeshConverter : IMeshConverter
{
    public IList<ITriangle> Convert(IList<MeshTriangle> meshes)
    {
        // Each mesh triangle's vertices, read by index 0 to 2, become the points of one
        // SurfaceTriangle in that order.
        return meshes.Select(x => new SurfaceTriangle(Enumerable.Range(0, 3).Select(x.get_Vertex).Select(v => v.ToEnvPoint()).ToList()))
            .ToList<ITriangle>();
    }


    public IList<GeometryObject> Convert(IList<ITriangle> triangles)
    {
        // Each triangle becomes its own geometry object, so the result has one entry per input
        // triangle.
        return triangles.Select(x => CreateMesh(x)) 
        .ToList<GeometryObject>();
    }

    public Mesh Convert(Document doc, IList<ITriangle> triangles, int version)
    {
        var mesh = TryCreateMesh(triangles);
        if (mesh != null) return mesh;
        // When the tessellated build gives null, versions below 2020 and from 2025 on return null.
        // Only 2020 to 2024 reach the topography route: 2023 does, 2025 does not.
        if (version >= 2025) return null;
        if (version < 2020) return null;
        return CreateMesh(doc, triangles);
    }

    private Mesh TryCreateMesh(IList<ITriangle> triangles)
    {
        var meshFaces = GetMeshFaces(triangles);
        return CreateMesh(meshFaces);
    }

    private IList<TessellatedFace> GetMeshFaces(IList<ITriangle> triangles)
    {
        return triangles.Select(CreateTessellatedFace).Where(x => x != null).ToList();
    }

    private TessellatedFace CreateTessellatedFace(ITriangle triangle)
    {
        return new TessellatedFace(triangle.Points.Select(x => x.ToXYZ()).ToList(), ElementId.InvalidElementId);
    }

    private Dictionary<EnvPoint, int> IndexAllPoints(IList<ITriangle> triangles)
    {
        // The HashSet merges points that compare equal, so a vertex shared by two triangles gets
        // one index. Indices start at 0 and follow the set's enumeration order.
        return triangles.SelectMany(x => x.Points).ToHashSet()
            .Select((x, i) => (x, i))
            .ToDictionary(x => x.x, x => x.i);
    }


    private Mesh CreateMesh(Document doc, IList<ITriangle> triangles)
    {
        var pointsIndex = IndexAllPoints(triangles);
        var polymeshFacets = GetValidFacets(triangles, pointsIndex);
        var xyzPoints = pointsIndex.Select(x => x.Key).Select(x => x.ToXYZ()).ToList();


        // With no transaction open, a full Transaction is needed. When the document is already
        // modifiable, a transaction is open and a SubTransaction nests inside it instead.
        if (!doc.IsModifiable)
        {
            return ReadonlyCreateMesh(doc, xyzPoints, polymeshFacets);
        }
        else
        {
            return WriteableMesh(doc, xyzPoints, polymeshFacets);
        }
    }

    private Mesh ReadonlyCreateMesh(Document doc, List<XYZ> xyzPoints, IList<PolymeshFacet> polymeshFacets)
    {
        using (var transaction = new Transaction(doc, "Temporary terrain mesh"))
        {
            transaction.Start();
            // The mesh is taken from the surface's geometry before the rollback, which removes the
            // created surface again.
            var mesh = TopographySurface.Create(doc, xyzPoints, polymeshFacets)
                .get_Geometry(new Options())
                .GetTransformed(Transform.Identity)
                .FirstOrDefault(x => x is Mesh) as Mesh;
            transaction.RollBack();
            return mesh;
        }
    }

    private Mesh WriteableMesh(Document doc, List<XYZ> xyzPoints, IList<PolymeshFacet> polymeshFacets)
    {
        using (var subTransaction = new SubTransaction(doc))
        {
            subTransaction.Start();
            var mesh = TopographySurface.Create(doc, xyzPoints, polymeshFacets)
                .get_Geometry(new Options())
                .GetTransformed(Transform.Identity)
                .FirstOrDefault(x => x is Mesh) as Mesh;
            subTransaction.RollBack();
            return mesh;
        }
    }

    public Mesh CreateMesh(IList<TessellatedFace> triangles)
    {
        try
        {
            TessellatedShapeBuilder builder = new TessellatedShapeBuilder();
            // Faces are added as one connected set, and Mesh is set as both target and fallback so
            // the builder aims at mesh output.
            builder.OpenConnectedFaceSet(true);
            foreach (var triangle in triangles)
            {
                builder.AddFace(triangle);
            }
            builder.CloseConnectedFaceSet();
            builder.Target = TessellatedShapeBuilderTarget.Mesh;
            builder.Fallback = TessellatedShapeBuilderFallback.Mesh;
            builder.Build();

            // Only the first built object is returned; the cast gives null if it is not a Mesh.
            return builder.GetBuildResult().GetGeometricalObjects()
                .FirstOrDefault(x => true) as Mesh;
        }

        catch
        {
            // Any exception while building yields null, which Convert treats as the cue to try the
            // topography route.
            return null;
        }
    }


    private IList<PolymeshFacet> GetValidFacets(IList<ITriangle> triangles, Dictionary<EnvPoint, int> pointsIndex)
    {
        return triangles.Select(x => GetValidFacet(x, pointsIndex)).Where(x => x != null).ToList();
    }

    private PolymeshFacet GetValidFacet(ITriangle triangle, Dictionary<EnvPoint, int> pointsIndex)
    {
        // Points missing from the index are dropped and repeated indices are merged. A triangle
        // with two equal corners yields two indices and no facet, so degenerate triangles are
        // skipped.
        var indexes = triangle.Points.Where(x => pointsIndex.ContainsKey(x)).Select(x => pointsIndex[x]).Distinct().ToList();
        if (indexes.Count != 3) return null;
        return new PolymeshFacet(indexes[0], indexes[1], indexes[2]);
    }

    private GeometryObject CreateMesh(ITriangle x)
    {
        // The triangle is wrapped as a single tessellated face with an invalid material id.
        var result = new GeometryHelpers().BuildTessellatedGeometry(new List<TessellatedFace> 
        {
            new TessellatedFace(x.Points.Select(p => p.ToXYZ()).ToList(),ElementId.InvalidElementId)
        },
        ElementId.InvalidElementId);
        return result;
    }

    public IList<ITriangle> Convert(Mesh mesh)
    {
        // Vertices are keyed by their position in mesh.Vertices, matching the vertex indices that
        // the mesh triangles store.
        var pointDictionary = mesh.Vertices.Select(x => x.ToEnvPoint()).Select((x, i) => (x, i)).ToDictionary(x => x.i, x => x.x);

        return Enumerable.Range(0, mesh.NumTriangles)
            .Select(mesh.get_Triangle)
            .Select(x => GetValidTriangle(x, pointDictionary))
            .ToList();
    }

    private ITriangle GetValidTriangle(MeshTriangle x, Dictionary<int, EnvPoint> pointDictionary)
    {
        // Each of the three vertex indices is cast to int to look up its point in the dictionary.
        var triangles = Enumerable.Range(0, 3).Select(x.get_Index).Select(i => pointDictionary[(int)i]).ToList();
        return new SurfaceTriangle(triangles);
    }
}
