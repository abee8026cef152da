using System.Collections.Generic;
using System.Linq;

using Rectangle = RTree.Rectangle;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

/// <summary>
/// Indexes curves in an R-tree by their bounding boxes, enlarged by a buffer so nearby queries also
/// match.
/// </summary>
internal sealed class RTreeBuilder : TreeBuilderBase
{
    public RTreeBuilder()
    {
    }

    /// <summary>
    /// Создание Дерева из набора Rectangle, созданных по набору Curve с добавлением к границам rectangle величины buffer
    /// </summary>
    public RTree.RTree<Autodesk.Revit.DB.Curve> BuildTree(IList<Autodesk.Revit.DB.Curve> lines, double buffer)
    {
        var tree = new RTree.RTree<Autodesk.Revit.DB.Curve>();
        foreach (var line in lines)
        {
            var rectangle = GetRectangleForCurveWithBuffer(line, buffer);
            tree.Add(rectangle, line);
        }

        return tree;
    }

    private Rectangle GetRectangleForCurveWithBuffer(Autodesk.Revit.DB.Curve line, double radius)
    {
        // Bounds come from tessellated points, so a box fits a curved segment as well as a
        // straight one.
        var points = line.Tessellate();
        return GetRectangleForPoints(points, radius);
    }

    private Rectangle GetRectangleForPoints(IList<Autodesk.Revit.DB.XYZ> points, double buffer)
    {
        var minX = points.Min(point => point.X) - buffer;
        var maxX = points.Max(point => point.X) + buffer;
        var minY = points.Min(point => point.Y) - buffer;
        var maxY = points.Max(point => point.Y) + buffer;
        var minZ = points.Min(point => point.Z) - buffer;
        var maxZ = points.Max(point => point.Z) + buffer;
        // Coordinates are narrowed to float for the tree, which can shift far-from-origin values
        // slightly; the buffer absorbs small shifts.
        return new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
    }

    /// <summary>
    /// A query box around one point: with buffer 0.1 at (1,2,3) it spans 0.9..1.1, 1.9..2.1,
    /// 2.9..3.1.
    /// </summary>
    public Rectangle GetBounds(Autodesk.Revit.DB.XYZ point, double buffer)
    {
        return GetRectangleForPoints(new List<Autodesk.Revit.DB.XYZ> { point }, buffer);
    }
}
