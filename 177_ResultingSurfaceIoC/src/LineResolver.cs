using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class LineResolver : INeighborFinder
{
    /// <summary>
    /// Hands off to the finder chosen for this element, passing index and count unchanged.
    /// </summary>
    public IList<HostedTriangleSet> FindNeighbors(Element element, DocumentContext context, int index, int count)
    {
        return GetFinder(element).FindNeighbors(element, context, index, count);
    }
}
