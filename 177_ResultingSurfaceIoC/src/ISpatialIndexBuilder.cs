/*
 * Declares how geometry becomes RTree rectangles and indexes. ComputeBounds gives a Rectangle for
 * points, lines, curves or a bounding box, and BuildIndex fills an RTree for lists of lines, slab
 * vertices, curves, points or triangles. The global:: prefix makes RTree resolve from the root
 * namespace, whatever same-named type is in scope.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.LineNS;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ISpatialIndexBuilder
{
    global::RTree.Rectangle ComputeBounds(IList<XYZ> points, double tolerance, bool flag);

    global::RTree.Rectangle ComputeBounds(XYZ point, double tolerance, bool flag);

    global::RTree.Rectangle ComputeBounds(IList<IRevitLine> lines, double tolerance, bool flag);

    global::RTree.Rectangle ComputeBounds(IRevitLine line, double tolerance, bool flag);

    global::RTree.Rectangle ComputeBounds(Curve curve, double tolerance, bool flag);

    global::RTree.RTree<IRevitLine> BuildIndex(IList<IRevitLine> lines, double tolerance);

    global::RTree.RTree<SlabShapeVertex> BuildIndex(IList<SlabShapeVertex> vertices, double tolerance);

    global::RTree.RTree<Curve> BuildIndex(IList<Curve> curves, double tolerance);

    global::RTree.RTree<XYZ> BuildIndex(IList<XYZ> points, double tolerance);

    global::RTree.RTree<ITriangle> BuildIndex(IList<ITriangle> triangles, double tolerance);

    global::RTree.Rectangle ComputeBounds(IList<EnvPoint> points, double tolerance, bool flag);

    global::RTree.Rectangle ComputeBounds(EnvPoint point, double tolerance, bool flag);

    /// <summary>
    /// This is the only ComputeBounds overload that takes neither a tolerance nor a flag argument.
    /// </summary>
    global::RTree.Rectangle ComputeBounds(BoundingBoxXYZ boundingBox);

    /// <summary>
    /// Takes EnvLine items but returns an index of IRevitLine. In the other overloads, the index
    /// type matches the input type.
    /// </summary>
    global::RTree.RTree<IRevitLine> BuildIndex(IList<EnvLine> lines, double tolerance);

    global::RTree.RTree<EnvPoint> BuildIndex(IList<EnvPoint> points, double tolerance);

    /// <summary>
    /// Takes no tolerance, unlike every other BuildIndex overload.
    /// </summary>
    global::RTree.RTree<T> BuildIndex<T>(IList<T> items);
}
