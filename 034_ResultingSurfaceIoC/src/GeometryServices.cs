/*
 * Declares the geometry contracts that sit between Revit objects and the tool's own EnvLine,
 * EnvPoint and IRevitLine types. They cover merging, splitting, offsetting, scaling, simplifying,
 * solid and mesh extraction, point picking, toposolid editing and unit conversion. Several
 * contracts come in pairs over EnvPoint and XYZ, or IRevitLine and Line, so the same step is
 * available on either form. RTree indexes of EnvPoint and IRevitLine are inputs to splitting,
 * which ties these contracts to the index factory.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

internal interface IEnvLineMerger
{
	/// <summary>
	/// Takes lines nested three lists deep and returns one flat EnvLine list.
	/// </summary>
	IList<EnvLine> MergeEnvLines(Document doc, IList<IList<IList<EnvLine>>> lineGroups);
}
internal interface ISolidExtractor
{
	IList<Solid> GetSolids(Element element);
	IList<Solid> GetSolids(GeometryElement geometry);
}
internal interface IPointPicker
{
	XYZ PickPoint(UIDocument uiDoc, System.Drawing.Point point);
}
internal interface IRevitLineSplitter
{
	IList<IRevitLine> SplitLine(IRevitLine line, IList<EnvPoint> points, double tolerance, double minLength);
	/// <summary>
	/// Unlike the first overload, this one receives the points through an RTree index instead of a
	/// list and has no minimum-length parameter.
	/// </summary>
	IList<IRevitLine> SplitLine(IRevitLine line, RTree.RTree<EnvPoint> index, double tolerance);
	IList<EnvLine> SplitLines(RTree.RTree<IRevitLine> index, IList<EnvLine> lines);
}
internal interface IPointListSimplifier
{
	/// <summary>
	/// Both overloads have the same parameter shape, one over EnvPoint and one over XYZ, and each
	/// returns a list of the same element type as its input.
	/// </summary>
	IList<EnvPoint> SimplifyPoints(IList<EnvPoint> points, IList<EnvPoint> fixedPoints, bool isClosed, double tolerance);
	IList<XYZ> SimplifyPoints(IList<XYZ> points, IList<XYZ> fixedPoints, bool isClosed, double tolerance);
}
internal interface ILineGroupOffsetter
{
	IList<IList<IRevitLine>> OffsetLineGroups(Document doc, IList<IList<IRevitLine>> groups, double offset);
}
internal interface IMeshLineExtractor
{
	IList<IList<IRevitLine>> ExtractLines(Document doc, Mesh mesh);
	IList<IList<IRevitLine>> ExtractLines(Document doc, IList<IList<IRevitLine>> groups);
}
internal interface IRevitLineScaler
{
	IList<IRevitLine> ScaleLines(IList<IRevitLine> lines, double factor);
}
internal interface IEnvPointOperations
{
	List<EnvPoint> FilterPoints(IList<EnvPoint> points, double tolerance, bool flag);
	EnvPoint OffsetPoint(EnvPoint point, double offset);
	void Reset();
	IList<EnvPoint> QueryPoints(RTree.Rectangle area);
}
internal interface IEnvPointExtractor
{
	IList<EnvPoint> ExtractPoints(IList<IRevitLine> lines);
}
internal interface ILineListMerger
{
	IList<Autodesk.Revit.DB.Line> MergeLines(IList<Autodesk.Revit.DB.Line> first, IList<Autodesk.Revit.DB.Line> second);
}
internal interface ITopoSolidEditor
{
	/// <summary>
	/// EditCreases is overloaded over lists of XYZ points, SlabShapeVertex, Line and
	/// SlabShapeCrease. EditVertices takes a vertex list and a separate list of double heights.
	/// </summary>
	void EditToposolid(Toposolid toposolid, double offset);
	void EditCreases(IList<XYZ> points);
	void ApplyPoints(IList<XYZ> points);
	void EditVertices(IList<SlabShapeVertex> vertices, IList<double> heights);
	void EditCreases(IList<SlabShapeVertex> vertices);
	void EditCreases(IList<Autodesk.Revit.DB.Line> lines);
	void EditCreases(IList<SlabShapeCrease> creases);
}
internal interface ISlabShapeValidator
{
	bool IsValidShape(Toposolid toposolid, SlabShapeEditor editor, IList<XYZ> points);
}
internal interface IUnitConverter
{
	string FormatValue(double value, InternalUnitType unitType);
	bool TryParseValue(string text, InternalUnitType unitType, out double value);
	void SetUnits(Units units);
}
