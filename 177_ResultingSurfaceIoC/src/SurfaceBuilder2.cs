/*
 * Turns an element's geometry into triangle sets with chained line groups, one set per solid.
 * FindNeighbors records the element's document and reads each solid's faces. For each solid it
 * triangulates every face and keeps only triangles where the face normal points downward. It then
 * tries each normalizer in Priority order until one yields triangles whose connecting lines form
 * at least one group. The document field is shared state that must be set before normalization,
 * which FindNeighbors does first.
 */
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class SurfaceBuilder2(
    ISolidProvider solidProvider,
    IMeshConverter meshConverter,
    ILineSource lineSource,
    INewLogger logger) : ISurfaceCreator, INeighborFinder
{
    private readonly ISolidProvider _solidProvider = solidProvider;
    private readonly IMeshConverter _meshConverter = meshConverter;
    private readonly ILineSource _lineSource = lineSource;
    private readonly INewLogger _logger = logger;
    /// <summary>
    /// Overwritten on every FindNeighbors call, so it always holds the latest element's document.
    /// </summary>
    private Document _document;

    public IList<HostedTriangleSet> FindNeighbors(Element element, DocumentContext documentContext, int index, int count)
    {
        SetDocument(element);

        IList<IList<Face>> solidFacesArray = GetFacesArray(element);

        return CreateSurfaces(solidFacesArray, element);
    }

    private IList<HostedTriangleSet> CreateSurfaces(IList<IList<Face>> solidFacesArray, Element element)
    {
        // Sized to the solid count, matching the one CreateSurface call made per solid.
        EnvStep envStep = _logger.StartNewStep(solidFacesArray.Count);

        // ToList forces every surface to be built before the step is finished.
        List<HostedTriangleSet> lists = solidFacesArray.Select(x => CreateSurface(x, element.Id)).ToList();

        _logger.FinishStep(envStep);

        return lists;
    }

    private HostedTriangleSet CreateSurface(IList<Face> faces, ElementId elementId)
    {
        EnvStep envStep = _logger.StartNewStep(2);

        HostedTriangleSet lineSurface = CreateLineSurface(faces, elementId);

        _logger.FinishStep(envStep);

        return lineSurface;
    }

    private HostedTriangleSet CreateLineSurface(IList<Face> faces, ElementId elementId)
    {
        IList<ITriangle> trianglesArray = CreateTrianglesArray(faces);

        EnvStep envStep = _logger.StartNewStep(1);

        // Enum.GetValues orders values by their underlying number, so the lowest Priority is tried
        // first; the first result with any line group wins and later priorities never run.
        foreach (var priority in Enum.GetValues(typeof(Priority)).Cast<Priority>().ToList())
        {
            ITriangleNormalizer triangleNormalizer = GetTriangleNormalizer(priority);

            // A priority without a normalizer ends the search with an empty set; later priorities
            // are not tried.
            if (triangleNormalizer == null)
                return HostedTriangleSet.CreateEmpty(elementId);

            IList<ITriangle> normalizedTriangles = triangleNormalizer.NormalizeTriangles(_document, trianglesArray);

            IList<IList<IRevitLine>> revitLines = GetRevitLinesList(normalizedTriangles);

            HostedTriangleSet lineSurface = new HostedTriangleSet(normalizedTriangles, revitLines, _document, elementId);

            if (lineSurface.HasAnyLineGroups())
            {
                return lineSurface;
            }
        }

        _logger.FinishStep(envStep);

        // Reached only when no priority produced a line group.
        return HostedTriangleSet.CreateEmpty(elementId);
    }

    private IList<IList<IRevitLine>> GetRevitLinesList(IList<ITriangle> trianglesArray)
    {
        // Only the vertical line of each edge-triangle pair is kept, and ChainLines then joins
        // these lines into runs.
        List<IRevitLine> connectionLines = _lineSource
        .GetEdgeTrianglePairs(trianglesArray)
        .Select(x => x.VerticalLine).ToList();

        GeometryHelpers geometryHelpers = new();

        return geometryHelpers.ChainLines(connectionLines);
    }

    private IList<ITriangle> CreateTrianglesArray(IList<Face> faces)
    {
        EnvStep envStep = _logger.StartNewStep(1);

        List<ITriangle> triangles = faces
            .SelectMany(CreateTriangles)
            .ToList();

        _logger.FinishStep(envStep);

        return triangles;
    }

    private IEnumerable<ITriangle> CreateTriangles(Face face)
    {
        // Level of detail lies in Revit's 0 to 1 range, where lower values give fewer, coarser
        // triangles.
        Mesh mesh = face.Triangulate(0.4);

        return GetTriangles(mesh)
            .Where(x => IsTriangleDirectionInsideWall(x, face))
            .ToList();
    }

    private bool IsTriangleDirectionInsideWall(ITriangle triangle, Face face)
    {
        UV uV = GetUV(triangle, face);

        // A triangle with no point that projects onto the face is dropped.
        if (uV == null)
        {
            return false;
        }

        XYZ negative = XYZ.BasisZ.Negate();
        XYZ normalAtPoint = face.ComputeNormal(uV);

        // A downward normal (0,0,-1) gives 1 and is kept, while a vertical face (1,0,0) gives 0
        // and is dropped. Upward faces are dropped too, and the 1E-10 margin rejects near-vertical
        // rounding noise.
        return normalAtPoint.DotProduct(negative) > 1E-10;
    }

    private UV GetUV(ITriangle triangle, Face face)
    {
        // The center is tried before the vertices, so the UV comes from the first point that
        // projects.
        List<EnvPoint> points = new() { triangle.Center };

        points = points.Concat(triangle.Points).ToList();

        foreach (EnvPoint envPoint in points.ToList())
        {
            IntersectionResult intersectionResult = face.Project(envPoint.ToXYZ());

            if (intersectionResult?.UVPoint != null)
            {
                return intersectionResult.UVPoint;
            }
        }

        return null;
    }

    private IList<ITriangle> GetTriangles(Mesh mesh)
    {
        // For a null triangle, x?.Area is null and the comparison is false, so nulls are dropped
        // along with near-zero-area ones.
        return _meshConverter.Convert(mesh)
            .Where(x => x?.Area > 1E-20)
            .ToList();
    }

    private static ITriangleNormalizer GetTriangleNormalizer(Priority priority) => DependencyContainer.GetTriangleNormalizer(priority);

    private IList<IList<Face>> GetFacesArray(Element element)
    {
        EnvStep envStep = _logger.StartNewStep(1);

        // Default Options give the geometry at the standard detail level with no view.
        GeometryElement geometryElement = element.get_Geometry(new Options());

        List<IList<Face>> faces = _solidProvider.GetSolids(geometryElement)
            .Select(x => (IList<Face>)x.GetFaces())
            .Where(x => x != null).ToList();

        _logger.FinishStep(envStep);

        return faces;
    }

    private void SetDocument(Element element)
    {
        _document = element.Document;
    }
}
