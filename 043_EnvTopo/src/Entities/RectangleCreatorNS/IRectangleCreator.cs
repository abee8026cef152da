/*
 * Declares a contract that turns Revit points, curves and bounding boxes, and the EnvPoint and
 * EnvLine types, into RTree rectangles, and that builds RTree indexes over lists of curves, points
 * and lines. Every rectangle and tree overload takes a tolerance defaulting to .001, except the
 * bounding-box and generic ones.
 */
using Autodesk.Revit.DB;
using EnvTopo.GeometryEntities;
using System.Collections.Generic;
using RTreeRectangle = RTree.Rectangle;
using EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils;

namespace EnvTopo.Entities.RectangleCreatorNS
{
    public interface IRectangleCreator
    {
        RTreeRectangle GetRectangle(IList<XYZ> points, double tolerance = .001, bool isFlat = false);
        RTreeRectangle GetRectangle(XYZ point, double tolerance = .001, bool isFlat = false);
        RTreeRectangle GetRectangle(IList<EnvLine> lines, double tolerance = .001, bool isFlat = false);
        RTreeRectangle GetRectangle(EnvLine line, double tolerance = .001, bool isFlat = false);
        RTreeRectangle GetRectangle(Curve border, double tolerance = .001, bool isFlat = false);
        RTree.RTree<Curve> GetTree(IList<Curve> curves, double tolerance = .001);
        RTree.RTree<XYZ> GetTree(IList<XYZ> points, double tolerance = .001);
        RTreeRectangle GetRectangle(IList<EnvPoint> points, double tolerance = .001, bool isFlat = false);
        RTreeRectangle GetRectangle(EnvPoint point, double tolerance = .001, bool isFlat = false);
        /// <summary>
        /// Unlike the other rectangle overloads, this one takes no tolerance or isFlat argument.
        /// </summary>
        RTreeRectangle GetRectangle(BoundingBoxXYZ bBox);
        RTree.RTree<EnvLine> GetTree(IList<EnvLine> lines, double tolerance = .001);
        RTree.RTree<EnvPoint> GetTree(IList<EnvPoint> points, double tolerance = .001);
        /// <summary>
        /// Takes no tolerance, unlike the typed GetTree overloads.
        /// </summary>
        RTree.RTree<T> GetTreeGeneric<T>(IList<T> elements);
    }
}
