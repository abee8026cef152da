using Autodesk.Revit.DB;

using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface INeighborFinder
{
    /// <summary>
    /// startIndex and count select a range of neighbours to search.
    /// </summary>
    IList<HostedTriangleSet> FindNeighbors(Element element, DocumentContext context, int startIndex, int count);
}
