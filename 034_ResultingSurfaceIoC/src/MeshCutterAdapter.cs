namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.PublicClassesNS.MeshCutterNS;
using ResultingSurfaceIoC.Services.Common;

/// <inheritdoc />
internal sealed partial class MeshCutterAdapter : IMeshCutter
{
    private readonly IMeshConverter _meshConverter;
    private readonly ITriangleSetBuilder _triangleSetBuilder;
    private readonly IIdAssigner _idAssigner;
    private Document _document;

    public MeshCutterAdapter(
        IMeshConverter meshConverter,
        ITriangleSetBuilder triangleSetBuilder,
        IIdAssigner idAssigner
        )
    {
        _meshConverter = meshConverter;
        _triangleSetBuilder = triangleSetBuilder;
        _idAssigner = idAssigner;
    }

    /// <summary>
    /// keeps the part of the mesh inside $polygons
    /// </summary>
    /// <param name="document">revit document</param>
    /// <param name="mesh">mesh to cut</param>
    /// <param name="polygons">borders</param>
    /// <param name="typeId">type of the created mesh</param>
    public Mesh GetMeshInsideBorders(Document document, Mesh mesh, IList<IList<Line>> polygons, int typeId)
    {
        SetDocument(document);
        // Ids restart from zero on every cut, so numbering does not carry over between calls.
        _idAssigner.Reset();
        // These tolerances are static and shared by everything else that reads GlobalTolerance,
        // and they stay set after this call returns.
        GlobalTolerance.Value = 0.0000000001;
        GlobalTolerance.MinLineLength = 0.0000000001;
        GlobalTolerance.Flag = false;
        // 0.1 cm written in feet, Revit's internal length unit: 0.1 / 30.48 ≈ 0.00328 ft.
        GlobalTolerance.RevitMinLineLength = 0.1/30.48;
        
        var meshTriangles = EnumerateMeshTriangles(mesh);
        var polygonLines = EnumeratePolygonLines(polygons);
        // The mesh triangles are passed both as the triangles to cut and as the third argument.
        var trimmedTriangles = _triangleSetBuilder
            .BuildTriangleSets(
                _document, 
                meshTriangles, 
                polygonLines, 
                meshTriangles, 
                true,false,
                false);
        // The triangle sets are flattened into one list to build a single mesh of the given type.
        var meshInsideBorders = _meshConverter
            .ToMesh(
                document, 
                trimmedTriangles.SelectMany(list => list).ToList(),
                typeId
                );

        return meshInsideBorders;
    }
}
