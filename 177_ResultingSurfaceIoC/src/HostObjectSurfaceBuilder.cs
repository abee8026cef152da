/*
 * Turns one Revit host object into triangle surfaces. It takes the host's top or bottom faces and
 * groups them with the connected-face collector. For each group it triangulates and converts every
 * face, refines the triangles, and has the triangulation service split them into sets. Each
 * non-empty set is wrapped as a HostedTriangleSet tagged with the host's id. FindNeighbors is the
 * entry point, and each private step runs inside logger steps. The element's document is kept in a
 * field that the healing and surface-building steps read, so it must be set first.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.ConnectedFaceCollectorNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using Document = Autodesk.Revit.DB.Document;
using FilteredElementInPack = System.Collections.Generic.IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle>;
using FaceInPack = System.Collections.Generic.IList<Autodesk.Revit.DB.Face>;
using Face = Autodesk.Revit.DB.Face;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
///     Создатель поверхностей для одного объекта.
/// </summary>
internal sealed class HostObjectSurfaceBuilder : SurfaceBuilderBase, INeighborFinder
{
    private readonly IMeshConverter _meshConverter;
    private readonly ITriangleRefiner _triangleRefiner;
    private readonly IConnectedFaceCollector _connectedFaceCollector;
    private readonly ITriangulationService _triangulationService;
    private readonly INewLogger _logger;

    /// <summary>
    ///     Документ. Просто хранится, чтобы передать в дочерние объекты.
    /// </summary>
    private Document _document;

    public HostObjectSurfaceBuilder(
        IMeshConverter meshConverter,
        ITriangleRefiner triangleRefiner,
        IConnectedFaceCollector connectedFaceCollector,
        ITriangulationService triangulationService,
        INewLogger logger)
    {
        _meshConverter = meshConverter;
        _triangleRefiner = triangleRefiner;
        _connectedFaceCollector = connectedFaceCollector;
        _triangulationService = triangulationService;
        _logger = logger;
    }

    /// <summary>
    /// Index and count are not used; the result depends only on the element and the context.
    /// </summary>
    public IList<HostedTriangleSet> FindNeighbors(Element element, DocumentContext context, int index, int count)
    {
        return CollectTriangles(element, context);
    }

    /// <summary>
    ///     Дробление элемента на фасетные поверхности.
    /// </summary>
    private IList<HostedTriangleSet> CollectTriangles(Element element, DocumentContext normal)
    {
        var hostObject = element as HostObject;

        // An element that is not a host object still yields one entry, an empty set carrying its
        // id, rather than an empty list.
        if (hostObject == null)
        {
            return new List<HostedTriangleSet>
            {
                HostedTriangleSet.CreateEmpty(element.Id)
            };
        }

        // Must run before the chain below, because CreateConnectedFacesList and BuildSurface read
        // _document and would otherwise see the previous element's document or null.
        SetDocument(element);
        return CollectTriangles(hostObject, normal);
    }

    private List<HostedTriangleSet> CollectTriangles(HostObject node, DocumentContext normal)
    {
        IList<FaceInPack> faces = GetAllTriangulatedFaces(node, normal);
        return CollectTriangles(node, faces);
    }

    private List<HostedTriangleSet> CollectTriangles(HostObject node, IList<FaceInPack> fullElements)
    {
        // One logger unit per face group; a host whose faces form 3 groups opens a step of 3
        // units.
        var step = _logger.StartNewStep(fullElements.Count, null);
        var list = fullElements
            .SelectMany(faces => CollectTriangles(faces, node))
            .ToList();
        _logger.FinishStep(step);
        return list;
    }

    private IList<FaceInPack> GetAllTriangulatedFaces(HostObject node, DocumentContext normal)
    {
        // Two sub-steps: GetFaces, then CollectFaceInElements.
        var step = _logger.StartNewStep(2);
        IList<Face> faceInPack = GetFaces(node, normal);
        IList<FaceInPack> elements = CollectFaceInElements(faceInPack);
        _logger.FinishStep(step);
        return elements;
    }

    private IList<HostedTriangleSet> CollectTriangles(FaceInPack faces, HostObject node)
    {
        // Four units, matching the four calls below in this order.
        var step = _logger.StartNewStep(4, null);
        // Order matters: raw mesh triangles are refined before being split into sets, and only
        // those sets become surfaces.
        IList<ITriangle> triangles = CollectFaceTriangles(faces);
        IList<ITriangle> filteredElementInPack = GetAllTriangles(triangles);
        IList<FilteredElementInPack> listoflist = CreateConnectedFacesList(filteredElementInPack);
        IList<HostedTriangleSet> list = CreateResultingSurfaces(node, listoflist);
        _logger.FinishStep(step);
        return list;
    }

    private IList<HostedTriangleSet> CreateResultingSurfaces(HostObject node,
        IList<FilteredElementInPack> listoflist)
    {
        var step = _logger.StartNewStep(1);
        // Sets left with no triangles are dropped, so a group can yield fewer surfaces than the
        // service returned.
        IList<HostedTriangleSet> list =
            listoflist
                .Select(triangles => BuildSurface(node, triangles))
                .Where(el => el.GetTriangles().Count > 0)
                .ToList();
        _logger.FinishStep(step);
        return list;
    }

    /// <summary>One connected set of the host object's triangles as the host's surface.</summary>
    private HostedTriangleSet BuildSurface(HostObject node, FilteredElementInPack triangles) =>
        new HostedTriangleSet(triangles, _document, node.Id);

    private IList<FilteredElementInPack> CreateConnectedFacesList(IList<ITriangle> filteredElementInPack)
    {
        var step = _logger.StartNewStep(1);
        // Gets the stored document and the refined triangles, and returns a list of triangle
        // lists, each becoming one surface.
        IList<FilteredElementInPack> list = _triangulationService.HealSourceTree(_document, filteredElementInPack);
        _logger.FinishStep(step);
        return list;
    }

    private IList<FaceInPack> CollectFaceInElements(IList<Face> fullList)
    {
        var step = _logger.StartNewStep(1);
        IList<FaceInPack> list = _connectedFaceCollector.Collect(fullList);
        _logger.FinishStep(step);
        return list;
    }

    private IList<ITriangle> GetAllTriangles(IList<ITriangle> triangles)
    {
        var step = _logger.StartNewStep(1);
        IList<ITriangle> filteredElementInPack = _triangleRefiner.Refine(triangles, 1E-5, true);
        _logger.FinishStep(step);
        return filteredElementInPack;
    }

    private IList<ITriangle> CollectFaceTriangles(IList<Face> x)
    {
        var step = _logger.StartNewStep(1);
        // Revit triangulates each face into a Mesh, which the converter turns into triangles; the
        // triangles of all faces in the group are concatenated.
        var list = x
            .Select(el => el.Triangulate())
            .SelectMany(CollectFaceTriangle)
            .ToList();
        _logger.FinishStep(step);
        return list;
    }

    private void SetDocument(Element x)
    {
        _document = x.Document;
    }

    private IList<Face> GetFaces(HostObject x, DocumentContext y)
    {
        // The outer step has two units: the reference lookup and the per-reference loop.
        var stepResult = _logger.StartNewStep(2);
        var step = _logger.StartNewStep(1);
        // The chosen surface (not excluding) takes its top faces, the others their bottom faces.
        IList<Reference> facesRef = y.Equals(DocumentContext.NotExcluding) ? HostObjectUtils.GetTopFaces(x) : HostObjectUtils.GetBottomFaces(x);
        _logger.FinishStep(step);

        // One unit per reference; references that do not resolve to a Face are skipped, so the
        // list can be shorter than facesRef.
        var step1 = _logger.StartNewStep(facesRef.Count);
        var list = new List<Face>();
        foreach (Reference reference in facesRef)
        {
            var step2 = _logger.StartNewStep(1);
            var face = GetFace(x, reference);
            _logger.FinishStep(step2);
            if (face != null)
                list.Add(face);
        }

        _logger.FinishStep(step1);
        _logger.FinishStep(stepResult);
        return list;
    }

    private Face GetFace(HostObject node, Reference reference)
    {
        // Yields null when the geometry object is not a Face, which GetFaces filters out.
        return node.GetGeometryObjectFromReference(reference) as Face;
    }

    private IList<ITriangle> CollectFaceTriangle(Mesh x)
    {
        return
            _meshConverter.Convert(x);
    }
}
