/*
 * Turns lists of points into closed surface loops and acts as one link of a chain: linking to
 * another collection replaces this one's loops with the result of healing them against the
 * other's. The loops are built when the collection is constructed, using the document stored at
 * that time. They can then be triangulated, or turned into model elements together with each
 * loop's direct child loops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class SurfaceCollection : IChainLink
{
    private readonly Document document;
    private IList<SurfaceLoop> surfaces;
    private readonly ITriangulationService triangulationService;

    public SurfaceCollection(Document document, IList<IList<EnvPoint>> loops, ITriangulationService triangulationService)
    {
        this.document = document;
        // CreateSurfaces reads only the document, so the triangulation service can still be
        // assigned after it.
        surfaces = CreateSurfaces(loops);
        this.triangulationService = triangulationService;
    }

    private IList<SurfaceLoop> CreateSurfaces(IList<IList<EnvPoint>> loops)
    {
        return loops.Select<IList<EnvPoint>, SurfaceLoop>(CreateSurface).ToList();
    }

    private SurfaceLoop CreateSurface(IList<EnvPoint> points)
    {
        IList<IRevitLine> lines = CreateClosedLines(points);
        return new SurfaceLoop(document, lines);
    }

    private IList<IRevitLine> CreateClosedLines(IList<EnvPoint> points)
    {
        List<IRevitLine> lines = new List<IRevitLine>();
        for (int i = 0; i < points.Count; i++)
        {
            // The last point wraps back to index 0 to close the loop. Example: points A, B, C, D
            // give lines A-B, B-C, C-D and D-A; one point gives a single line from it to itself,
            // and an empty list gives no lines.
            int next = i == points.Count - 1 ? 0 : i + 1;
            EnvLine line = new EnvLine(points[i], points[next]);
            lines.Add(line);
        }
        return lines;
    }

    public void SetNext(IChainLink link)
    {
        // A link that is not a SurfaceCollection is ignored and the loops stay unchanged.
        SurfaceCollection other = link as SurfaceCollection;
        if (other == null)
        {
            return;
        }
        surfaces = triangulationService.HealSourceTree(document, surfaces, other.surfaces);
    }

    public bool HasNext()
    {
        IList<SurfaceLoop> loops = surfaces;
        if (loops == null)
        {
            return false;
        }
        // True when at least one loop has three or more lines; a null list counts as having none.
        return loops.Any(SurfaceDelegateCache.SurfaceFilter ?? (SurfaceDelegateCache.SurfaceFilter = new Func<SurfaceLoop, bool>(SurfaceDelegateCache.Instance.IsSurfaceValid)));
    }

    public IList<ITriangle> GetTriangles(Document targetDocument)
    {
        // Each loop is triangulated with the document that was passed to the constructor.
        return surfaces.SelectMany<SurfaceLoop, ITriangle>(TriangulateSurface).ToList();
    }

    public void CreateElements(Document targetDocument)
    {
        // Adds one level of children only: each loop's ChildLoops, not the children's own
        // children. Top-level loops are created first, then the children.
        List<SurfaceLoop> expanded = surfaces.SelectMany(SurfaceDelegateCache.SurfaceExpander ?? (SurfaceDelegateCache.SurfaceExpander = new Func<SurfaceLoop, IEnumerable<SurfaceLoop>>(SurfaceDelegateCache.Instance.ExpandSurface))).ToList();
        foreach (SurfaceLoop surface in surfaces.Concat(expanded).ToList())
        {
            surface.CreateModelElement(targetDocument);
        }
    }

    private IEnumerable<ITriangle> TriangulateSurface(SurfaceLoop surface)
    {
        return surface.Triangulate(document);
    }

    [Serializable]
    private sealed partial class SurfaceDelegateCache
    {
        public static Func<SurfaceLoop, bool> SurfaceFilter;
        public static Func<SurfaceLoop, IEnumerable<SurfaceLoop>> SurfaceExpander;
        public static readonly SurfaceDelegateCache Instance = new SurfaceDelegateCache();

        public SurfaceDelegateCache()
        {
        }

        /// <summary>A loop that closes a surface: three lines at least.</summary>
        internal bool IsSurfaceValid(SurfaceLoop loop) => loop.GetAllLines().Count >= 3;

        /// <summary>The loops found inside the loop (its children).</summary>
        internal IEnumerable<SurfaceLoop> ExpandSurface(SurfaceLoop loop) => loop.ChildLoops;
    }
}
