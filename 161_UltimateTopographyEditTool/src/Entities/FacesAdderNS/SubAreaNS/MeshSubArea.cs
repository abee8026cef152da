/*
 * Turns one Revit mesh into a previewable area of topography points. The constructor precomputes
 * the edge lines of every non-degenerate triangle and the mesh's solid form moved by the given
 * transform. Highlight reads the current add-face properties, creates a new DirectShape showing
 * those solids, then builds and highlights topo points. The points come from edge tessellation
 * when density is 2 or more, and from mesh simplification below 2. Both paths run in mesh
 * coordinates, are moved by the transform, and are then raised by the offset. Each Highlight call
 * replaces _dirShapeId and _topoPoints, and IsHighlighted reads that stored id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.Compareres;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceMarkStorageNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;

internal class MeshSubArea : ISubArea
{
    private readonly Document _doc;
    private readonly Mesh _mesh;
    private readonly IList<GeometryObject> _objectsForHighlight;
    /// <summary>
    /// Stays empty until the first Highlight; each later call replaces the whole list.
    /// </summary>
    private IList<ITopoPoint> _topoPoints;
    /// <summary>
    /// Invalid until the first Highlight, so IsHighlighted returns false before that.
    /// </summary>
    private ElementId _dirShapeId;
    /// <summary>
    /// Edges in the mesh's own coordinates; only the tessellation path reads them.
    /// </summary>
    private IList<Line> _lines;
    /// <summary>
    /// Holds the same reference as _mesh, so AreGeomObjectEqual tests identity with the
    /// constructor's argument.
    /// </summary>
    private readonly Mesh _geomObject;
    private readonly Transform _transform;
    private readonly ITopoPointsFactory _topoPointsFactory;

    public MeshSubArea(Document doc, Mesh mesh, Transform transform)
    {
        _doc = doc;
        _mesh = mesh;
        _geomObject = mesh;
        _topoPointsFactory = IoCContainer.ResolveMain<ITopoPointsFactory>();
        _lines = CollectLinesForMesh(mesh);
        _topoPoints = new List<ITopoPoint>();
        _dirShapeId = ElementId.InvalidElementId;
        _transform = transform;
        // Must run after _transform is assigned, because GetGeomObjects applies it to every solid.
        _objectsForHighlight = GetGeomObjects();
    }

    /// <summary>
    /// Any non-solid result of the conversion is dropped; the rest are copied into the transformed
    /// position for the preview shape.
    /// </summary>
    private IList<GeometryObject> GetGeomObjects()
    {
        var gos = IoCContainer.MeshToSolid.Convert(_mesh);

        return gos
            .Where(x => x is Solid)
            .Cast<Solid>()
            .Select(s => SolidUtils.CreateTransformed(s, _transform))
            .Cast<GeometryObject>()
            .ToList();
    }

    private IList<Line> CollectLinesForMesh(Mesh mesh)
    {
        var linesCreationResult = GetAllMeshLines(mesh);
        return linesCreationResult;
    }

    private IList<Line> GetAllMeshLines(Mesh mesh)
    {
        return Enumerable.Range(0, mesh.NumTriangles)
            .Select(mesh.get_Triangle)
            .SelectMany(GetTriangleLines)
            .ToList();
    }

    /// <summary>
    /// Vertices that coincide under the comparer built with 6 are merged; a triangle left with
    /// fewer than three points yields no lines. Edges shared by two triangles are produced twice,
    /// and their duplicate points are removed later in CollectPointsFromLines.
    /// </summary>
    private IEnumerable<Line> GetTriangleLines(MeshTriangle triangle)
    {
        const int verticesCount = 3;
        var points = Enumerable.Range(0, verticesCount)
            .Select(triangle.get_Vertex)
            .Distinct(new XYZComparer(6))
            .ToList();

        if (points.Count < verticesCount)
            return new List<Line>();

        var lines = points.Select((s, index) =>
            {
                try
                {
                    // The last vertex wraps to the first (index 2 to 0), closing the triangle; an
                    // edge that Line.CreateBound rejects is returned as null and filtered out
                    // below.
                    return Line.CreateBound(s, points[index == points.Count - 1 ? 0 : index + 1]);
                }
                catch
                {
                    return null!;
                }
            })
            .Where(x => x != null);

        return lines;
    }

    public bool IsHighlighted()
    {
        return IsValid();
    }

    /// <summary>
    /// True only when an id was stored and that element still exists and reports itself valid in
    /// the document.
    /// </summary>
    private bool IsValid()
    {
        if (!_dirShapeId.Equals(ElementId.InvalidElementId))
        {
            var element = _doc.GetElement(_dirShapeId);
            if (element == null)
                return false;
            return element.IsValidObject;
        }

        return false;
    }

    public void Highlight()
    {
        var properties = GetCurrentProperties();
        
        RecreateDirShape();
        RecreateTopoPoints(properties);
    }

    private void RecreateDirShape()
    {
        // CreateNew stores the new id, which SetHighlightingSettings then reads.
        var result = CreateNew();
        IoCContainer.ResolveMain<IAddFaceMarkStorage>().Mark(result);
        result.SetShape(_objectsForHighlight);
        IoCContainer.InterfaceManager.SetHighlightingSettings(_dirShapeId);
    }

    private DirectShape CreateNew()
    {
        var ds = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
        _dirShapeId = ds.Id;
        IoCContainer.MarkStorage.Set(ds);
        return ds;
    }


    private void RecreateTopoPoints(AddFaceProperties properties)
    {
        var points = GetPoints(properties);

        var transformedPoints = TransformPoints(points);

        // Applied after the transform, so the offset raises points along the transformed Z axis.
        var heighOffsetTransform = Transform.CreateTranslation(XYZ.BasisZ * properties.Offset);

        _topoPoints = transformedPoints
            .Select(heighOffsetTransform.OfPoint)
            .Select(CreateTopoPoint)
            .ToList();

        HighlightTopoPoints();
    }

    private IList<XYZ> TransformPoints(IList<XYZ> points)
    {
        return points
            .Select(_transform.OfPoint)
            .ToList();
    }

    private void HighlightTopoPoints()
    {
        foreach (var topoPoint in _topoPoints)
        {
            topoPoint.Highlight();
        }
    }

    private IList<XYZ> GetPoints(AddFaceProperties properties)
    {
        const int defaultDensityPoints = 2;
        switch (Math.Sign(properties.Density - defaultDensityPoints))
        {
            case 1:
                return RecreateAddPoints(properties);
            case -1:
                return RescreateSimplify(properties);
            case 0:
                return RecreateAddPoints(properties);
            default:
                return new List<XYZ>();
        }
    }

    private IList<XYZ> RescreateSimplify(AddFaceProperties properties)
    {
        // Example: density 1 gives a multiplicator of 15, so a 300-vertex mesh is simplified to 20
        // points; density 0 gives 20, so 15 points.
        var multiplicator = GetMultiplicator(properties.Density);
        var smPointsCount = (int)(_mesh.Vertices.Count / multiplicator);

        var go = IoCContainer.TopoSimplifier.Simplify(_mesh, smPointsCount);

        return GetPointsFromGeomObjects(go);
    }

    private IList<XYZ> GetPointsFromGeomObjects(GeometryObject geometryObject)
    {
        if (geometryObject == null)
            return new List<XYZ>();
        
        if (geometryObject is Solid solid)
            return GetPointsFromSolid(solid);

        if (geometryObject is Mesh mesh)
            return GetPointsFromMesh(mesh);
        
        return new List<XYZ>();
    }

    private IList<XYZ> GetPointsFromMesh(Mesh mesh)
    {
        return mesh.Vertices;
    }

    /// <summary>
    /// Takes both endpoints of every edge, so shared corners repeat until the distinct step merges
    /// them.
    /// </summary>
    private IList<XYZ> GetPointsFromSolid(Solid solid)
    {
        var points = solid.Edges.Cast<Edge>()
            .Select(s => s.AsCurve())
            .SelectMany(s => Enumerable.Range(0, 2).Select(s.GetEndPoint))
            .ToList();

        var uniquePoints = IoCContainer.RTreeXYZComparer.InitialiseAndDistinct(points, 6, true);
        return uniquePoints;
    }

    private double GetMultiplicator(double density)
    {
        // Density 2 gives exactly 10. Density 30 is special-cased to 30, where the formula would
        // give -130.
        var result = (2 - density) * 5 + 10;
        if (Math.Abs(30 - density) < 0.001)
            return 30;
        if (Math.Abs(result - 10) < 0.001)
            return 10;
        return result;
    }

    private IList<XYZ> RecreateAddPoints(AddFaceProperties properties)
    {
        var coefficientDensity = GetDensity(properties.Density);
        var lengthDel = 15;
        // Example: density 4 gives a coefficient of 1, so 15 points per edge. Density 2 would give
        // 0 and is replaced by 4, so 60. Density 10 is forced to 10, so 150.
        var pointsPerEdge = (int)(coefficientDensity * lengthDel);

        return CollectPointsFromLines(pointsPerEdge);
    }

    private double GetDensity(double density)
    {
        var coefficientDensity = (density - 2) / 2;
        if (Math.Abs(10 - density) < 0.001)
            return 10;
        if (Math.Abs(coefficientDensity) < 0.001)
            return 4;
        return coefficientDensity;
    }

    /// <summary>
    /// Points stay in mesh coordinates here; RecreateTopoPoints applies the transform afterwards.
    /// </summary>
    private IList<XYZ> CollectPointsFromLines(int pointsPerEdge)
    {
        var result = _lines.SelectMany(s => TesselateLine(s, pointsPerEdge)).ToList();
        return IoCContainer.RTreeXYZComparer.InitialiseAndDistinct(result, 6, true);
    }

    private IEnumerable<XYZ> TesselateLine(Line line, int pointsPerEdge)
    {
        // Splits the parameter range into pointsPerEdge + 1 equal steps. With 2 points per edge,
        // it samples the start, 1/3 and 2/3, then appends the exact end point, for four points.
        var delta = (line.GetEndParameter(1) - line.GetEndParameter(0)) / (pointsPerEdge + 1);
        var results = new List<XYZ>();

        for (int i = 0; i < pointsPerEdge + 1; i += 1)
        {
            // The false flag means the parameter is a raw value, not a normalized 0 to 1 one.
            results.Add(line.Evaluate(line.GetEndParameter(0) + i * delta, false));
        }

        results.Add(line.GetEndPoint(1));
        return results;
    }
    public IList<ITopoPoint> GetTopoPoints()
    {
        return _topoPoints;
    }

    public ElementId GetDirShapeElemId()
    {
        return _dirShapeId;
    }

    public bool IsPointInside(XYZ point)
    {
        // Every point is accepted as inside this kind of area.
        return true;
    }

    public bool IsPreviewDirectShapeEqual(ElementId referenceElementId)
    {
        return _dirShapeId.Equals(referenceElementId);
    }

    public bool AreGeomObjectEqual(GeometryObject geomObject)
    {
        return _geomObject == geomObject;
    }
    private AddFaceProperties GetCurrentProperties()
    {
        var result = IoCContainer.ViewModelManager.GetAddFaceProperties(); 
        return result;
    }

    private ITopoPoint CreateTopoPoint(XYZ point)
    {
        return _topoPointsFactory.GetTopoPoint(_doc, point, true);
    }
}
