/*
 * Declares one factory for RTree bounds and indexes over the tool's geometry forms: XYZ, EnvPoint,
 * IRevitLine, EnvLine, Curve, SlabShapeVertex and ITriangle. BuildBounds overloads return an
 * RTree.Rectangle for a single item or a list. BuildIndex overloads return an RTree typed by the
 * item.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

internal interface ISpatialIndexFactory
{
	RTree.Rectangle BuildBounds(IList<XYZ> points, double width, bool addition);
	RTree.Rectangle BuildBounds(XYZ point, double width, bool addition);
	RTree.Rectangle BuildBounds(IList<IRevitLine> lines, double width, bool addition);
	RTree.Rectangle BuildBounds(IRevitLine line, double width, bool addition);
	RTree.Rectangle BuildBounds(Curve curve, double width, bool addition);
	RTree.RTree<IRevitLine> BuildIndex(IList<IRevitLine> lines, double width);
	RTree.RTree<SlabShapeVertex> BuildIndex(IList<SlabShapeVertex> vertices, double width);
	RTree.RTree<Curve> BuildIndex(IList<Curve> curves, double width);
	RTree.RTree<XYZ> BuildIndex(IList<XYZ> points, double width);
	RTree.RTree<ITriangle> BuildIndex(IList<ITriangle> triangles, double width);
	RTree.Rectangle BuildBounds(IList<EnvPoint> points, double width, bool addition);
	RTree.Rectangle BuildBounds(EnvPoint point, double width, bool addition);
	/// <summary>
	/// The BoundingBoxXYZ overload is the only BuildBounds form without width and addition
	/// parameters.
	/// </summary>
	RTree.Rectangle BuildBounds(BoundingBoxXYZ box);
	/// <summary>
	/// Takes EnvLine items but returns an index typed by IRevitLine, so queries on it yield
	/// IRevitLine values.
	/// </summary>
	RTree.RTree<IRevitLine> BuildIndex(IList<EnvLine> lines, double width);
	RTree.RTree<EnvPoint> BuildIndex(IList<EnvPoint> points, double width);
	/// <summary>
	/// The generic form takes no width, unlike the typed overloads.
	/// </summary>
	RTree.RTree<T> BuildIndex<T>(IList<T> items);
}
