/*
 * Declares a way to turn Revit and CGAL geometry into RTree.Rectangle bounds. It also builds RTree
 * trees over curves, points, crease lines and slab shape vertices for spatial lookup.
 */
using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ISpatialIndexer
{
    /// <summary>
    /// The tolerance is nullable here, unlike the XYZ overload and CreateCurveBounds, so callers
    /// may pass null.
    /// </summary>
    RTree.Rectangle CreateBounds(Autodesk.Revit.DB.Curve curve, System.Nullable<double> tolerance);
    RTree.Rectangle CreateBounds(System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves);
    RTree.Rectangle CreateBounds(Autodesk.Revit.DB.XYZ point, double tolerance);
    /// <summary>
    /// There are two triangle overloads, one for a Revit MeshTriangle and one for a CGAL
    /// Triangle3d.
    /// </summary>
    RTree.Rectangle CreateBounds(Autodesk.Revit.DB.MeshTriangle triangle);
    RTree.Rectangle CreateBounds(CGALDotNetGeometry.Shapes.Triangle3d triangle);
    RTree.Rectangle CreateBounds(System.Collections.Generic.IList<Autodesk.Revit.DB.UV> points);
    RTree.Rectangle CreateBounds(Segment2D segment);
    /// <summary>
    /// BuildCurveTree2 and BuildCurveTree take identical curve and tolerance parameters, so the two
    /// methods are told apart only by name.
    /// </summary>
    RTree.RTree<Autodesk.Revit.DB.Curve> BuildCurveTree2(System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves, double tolerance);
    RTree.RTree<Autodesk.Revit.DB.XYZ> BuildCurveTree(System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points, double tolerance);
    RTree.RTree<Autodesk.Revit.DB.Curve> BuildCurveTree(System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves, double tolerance);
    RTree.Rectangle CreatePointBounds(Autodesk.Revit.DB.XYZ point, double tolerance);
    RTree.Rectangle CreateCurveBounds(Autodesk.Revit.DB.Curve curve, double tolerance);
    /// <summary>
    /// Despite the CreateBounds name, this overload returns a whole RTree of crease lines rather
    /// than a single rectangle.
    /// </summary>
    RTree.RTree<CreaseLine> CreateBounds(System.Collections.Generic.IList<CreaseLine> creaseLines);
    /// <summary>
    /// BuildCurveTree2 is also overloaded for SlabShapeVertex lists and returns a tree of vertices.
    /// </summary>
    RTree.RTree<Autodesk.Revit.DB.SlabShapeVertex> BuildCurveTree2(System.Collections.Generic.IList<Autodesk.Revit.DB.SlabShapeVertex> vertices, double tolerance);
}
