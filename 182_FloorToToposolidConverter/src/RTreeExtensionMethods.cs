using System.Collections.Generic;
using Autodesk.Revit.DB;
using FloorToToposolidConverter.Entities.RectangleCreatorNS;

/// <summary>
/// Fills an R-tree with curves, each under the box of its tessellated points.
/// </summary>
internal static class RTreeExtensionMethods
{
    internal static RTree.RTree<Curve> AddRange(RTree.RTree<Curve> tree, IEnumerable<Curve> curves)
    {
        var rectangleCreator = new RectangleCreator();
        foreach (var curve in curves)
            tree.Add(rectangleCreator.GetRectangle(curve), curve);
        return tree;
    }
}
