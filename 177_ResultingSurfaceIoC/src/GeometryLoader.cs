using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Reads the selected elements' surfaces: each element, with whether it makes the surface or is cut out of it, goes
/// to the tool's surface finder (host objects, solids, topography), with its place in the selection for the progress.
/// </summary>
internal sealed class GeometryLoader : ElementProcessorBase
{
    private readonly INeighborFinder _surfaceFinder;

    public GeometryLoader(INeighborFinder surfaceFinder)
    {
        _surfaceFinder = surfaceFinder;
    }

    public IList<HostedTriangleSet> Process(Document document, IList<ElementWithContext> elements)
    {
        return elements
            .SelectMany((element, index) => _surfaceFinder.FindNeighbors(element.Element, element.Context, index, elements.Count))
            .ToList();
    }
}
