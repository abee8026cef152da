/*
 * Converts a topography surface element into triangles wrapped in a single hosted set. The
 * element's own mesh and the meshes of its dependent topography surfaces are each converted to
 * triangles, merged and refined together, then wrapped with the element's document and id. An
 * element that is not a topography surface, or that has no mesh, yields one empty set for its id.
 * Each mesh conversion and the final wrap are logged as separate steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class TopographyMeshConverter : ISurfaceSource, INeighborFinder
{
    private readonly IMeshConverter meshConverter;
    private readonly INewLogger logger;
    private readonly ITriangleRefiner refiner;
    private Document document;

    public TopographyMeshConverter(IMeshConverter meshConverter, INewLogger logger, ITriangleRefiner refiner)
    {
        this.meshConverter = meshConverter;
        this.logger = logger;
        this.refiner = refiner;
    }

    public IList<HostedTriangleSet> FindNeighbors(Element element, DocumentContext context, int index, int count)
    {
        // The context, index and count arguments are not read, so the result depends only on the
        // element.
        return ConvertElement(element);
    }

    private IList<HostedTriangleSet> ConvertElement(Element element)
    {
        TopographySurface topography = element as TopographySurface;
        if (topography == null)
        {
            return new List<HostedTriangleSet> { HostedTriangleSet.CreateEmpty(element.Id) };
        }
        // Must run before WrapTriangles, which reads the stored document.
        SetDocument(element);
        Mesh mesh = new GeometryHelpers().GetTopographyMesh(topography);
        if (mesh == null)
        {
            return new List<HostedTriangleSet> { HostedTriangleSet.CreateEmpty(element.Id) };
        }
        // Dependent meshes come first and the element's own mesh is appended last. Example: two
        // dependent surfaces give three meshes, each converted separately and then flattened into
        // one list.
        List<ITriangle> triangles = GetDependentMeshes(element).Append(mesh).ToList().SelectMany<Mesh, ITriangle>(ConvertMesh).ToList();
        // All triangles are refined in one call, with 1e-05 and true as the other arguments.
        IList<ITriangle> refined = refiner.Refine(triangles, 1e-05, true);
        return WrapTriangles(refined, element);
    }

    private IList<HostedTriangleSet> WrapTriangles(IList<ITriangle> triangles, Element element)
    {
        EnvStep step = logger.StartNewStep(1, null);
        List<HostedTriangleSet> result = new List<HostedTriangleSet>();
        result.Add(new HostedTriangleSet(triangles, document, element.Id));
        logger.FinishStep(step);
        return result;
    }

    private IList<Mesh> GetDependentMeshes(Element element)
    {
        ElementClassFilter filter = new ElementClassFilter(typeof(TopographySurface));
        // Dependents are narrowed to topography surfaces. Ids that resolve to null, invalid
        // objects and surfaces without a mesh are dropped before their meshes are taken. The
        // filter and projection delegates are created on first use and kept in static fields.
        return element.GetDependentElements(filter)
            .Select<ElementId, Element>(element.Document.GetElement)
            .OfType<TopographySurface>()
            .Where(TopographyDelegateCache.IsValidSurface ?? (TopographyDelegateCache.IsValidSurface = new Func<TopographySurface, bool>(TopographyDelegateCache.Instance.IsValid)))
            .Select(TopographyDelegateCache.SurfaceToMesh ?? (TopographyDelegateCache.SurfaceToMesh = new Func<TopographySurface, Mesh>(TopographyDelegateCache.Instance.ToMesh)))
            .ToList();
    }

    private void SetDocument(Element element)
    {
        document = element.Document;
    }

    private IList<ITriangle> ConvertMesh(Mesh mesh)
    {
        EnvStep step = logger.StartNewStep(1, null);
        IList<ITriangle> triangles = meshConverter.Convert(mesh);
        logger.FinishStep(step);
        return triangles;
    }

    [Serializable]
    private sealed partial class TopographyDelegateCache
    {
        public static Func<TopographySurface, bool> IsValidSurface;
        public static Func<TopographySurface, Mesh> SurfaceToMesh;
        public static readonly TopographyDelegateCache Instance = new TopographyDelegateCache();

        public TopographyDelegateCache()
        {
        }

        /// <summary>A surface of the document that has a mesh.</summary>
        public bool IsValid(TopographySurface surface) => surface != null && surface.IsValidObject && ToMesh(surface) != null;

        /// <summary>The surface's mesh (null when its geometry holds none).</summary>
        public Mesh ToMesh(TopographySurface surface) => new GeometryHelpers().GetTopographyMesh(surface);
    }
}
