/*
 * Turns Revit meshes into triangles. A single mesh is only converted. Several meshes are
 * converted, filtered to valid triangles, then normalized: refined at 1e-05, offset by 0.01
 * through the offsetter, and refined again at a coarser tolerance. The document passed to
 * BuildTriangles or NormalizeTriangles is kept in a field, which the offset step reads.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class MeshTriangleProcessor : ITriangleNormalizer
{
    private readonly ITriangleRefiner _refiner;
    private readonly ITriangleOffsetter _offsetter;
    private readonly IMeshConverter _meshConverter;
    private Document _doc;

    public MeshTriangleProcessor(ITriangleRefiner refiner, ITriangleOffsetter offsetter, IMeshConverter meshConverter)
    {
        _refiner = refiner;
        _offsetter = offsetter;
        _meshConverter = meshConverter;
    }

    public IList<ITriangle> BuildTriangles(Document doc, IList<Mesh> meshes)
    {
        if (!meshes.Any())
        {
            // An empty mesh list gives null rather than an empty triangle list.
            return null;
        }

        SetDocument(doc);
        if (meshes.Count != 1)
        {
            return ConvertMeshes(meshes);
        }

        return ConvertMesh(meshes[0]);
    }

    private IList<ITriangle> ConvertMesh(Mesh mesh)
    {
        return _meshConverter.Convert(mesh);
    }

    private IList<ITriangle> ConvertMeshes(IList<Mesh> meshes)
    {
        var triangles = CollectTriangles(meshes);
        return NormalizeTriangles(_doc, triangles);
    }

    public IList<ITriangle> NormalizeTriangles(Document doc, IList<ITriangle> triangles)
    {
        // The document is set here as well because NormalizeTriangles is public and can be called
        // without BuildTriangles having stored a document first.
        _doc = doc;
        var refined = Refine(triangles, 1e-05);
        var offset = Offset(refined);
        return Refine(offset, 0.00032808398950131233);
    }

    private void SetDocument(Document doc)
    {
        _doc = doc;
    }

    private IList<ITriangle> Offset(IList<ITriangle> triangles)
    {
        return _offsetter.OffsetTriangles(_doc, triangles, 0.01);
    }

    private IList<ITriangle> Refine(IList<ITriangle> triangles, double tolerance)
    {
        using (_refiner)
        {
            return _refiner.Refine(triangles, tolerance, true);
        }
    }

    private IList<ITriangle> CollectTriangles(IList<Mesh> meshes)
    {
        // Triangles from all meshes are pooled before the validity filter, so normalization works
        // on them together as one set.
        return meshes
            .SelectMany(mesh => ConvertMesh(mesh))
            .Where(triangle => IsValidTriangle(triangle))
            .ToList();
    }

    private static bool IsValidTriangle(ITriangle triangle) => triangle.IsValid();
}
