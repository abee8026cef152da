using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class LineResolver : INeighborFinder
{
    private readonly SurfaceBuilderBase _hostObjectFinder;
    private readonly ISurfaceCreator _solidFinder;
    private readonly ISurfaceSource _topographyFinder;

    public LineResolver(SurfaceBuilderBase hostObjectFinder, ISurfaceCreator solidFinder, ISurfaceSource topographyFinder)
    {
        _hostObjectFinder = hostObjectFinder;
        _solidFinder = solidFinder;
        _topographyFinder = topographyFinder;
    }

    /// <summary>
    /// Topography goes to the mesh converter, host objects to the face builder, every other element to the solid builder.
    /// </summary>
    private INeighborFinder GetFinder(Element element)
    {
        if (element is Autodesk.Revit.DB.Architecture.TopographySurface)
            return _topographyFinder;
        if (element is HostObject)
            return _hostObjectFinder;
        return _solidFinder;
    }

    /// <summary>
    /// Hands off to the finder chosen for this element, passing index and count unchanged.
    /// </summary>
    public IList<HostedTriangleSet> FindNeighbors(Element element, DocumentContext context, int index, int count)
    {
        return GetFinder(element).FindNeighbors(element, context, index, count);
    }
}
