using System.Collections.Generic;
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;

namespace FloorToToposolidConverter.Entities.RectangleCreatorNS
{
    /// <summary>
    /// Builds R-tree boxes from geometry and indexes geometry in R-trees.
    /// </summary>
    public interface IRectangleCreator
    {
        Rectangle GetRectangle(IList<XYZ> points, double tolerance = 0.001, bool isFlat = false);

        Rectangle GetRectangle(XYZ point, double tolerance = 0.001, bool isFlat = false);

        Rectangle GetRectangle(BoundingBoxXYZ bBox);

        Rectangle GetRectangle(Curve border, double tolerance = 0.001, bool isFlat = false);

        RTree<Curve> GetTree(IList<Curve> curves, double tolerance = 0.001);

        RTree<XYZ> GetTree(IList<XYZ> points, double tolerance = 0.001);

        RTree<T> GetTreeGeneric<T>(IList<T> elements);

        RTree<Face> GetTree(IList<Face> faces);

        Rectangle GetRectangle(IList<Face> faces);

        RTree<SlabShapeVertex> GetTree(List<SlabShapeVertex> slabShapeVertices);
    }
}
