using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Looks up neighbors of a triangle in a spatial tree, bounded by count.
/// </summary>
internal interface ITriangleNeighborFinder
{
    IList<ITriangle> FindNeighbors(Document document, ITriangle triangle, RTree.RTree<ITriangle> tree, int count);
}
