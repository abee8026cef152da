/*
 * Declares the triangle contracts of the surface pipeline: generating, filtering, merging,
 * offsetting, trimming, cleaning and querying ITriangle lists, mostly against a Revit Document.
 * ITriangleBuildRunner and ITriangleGenerator both accept an ILineSession. The session's OpenLine
 * returns a TriangleLineCollector for an IRevitLine, and its CloseLine takes a collector of that
 * type back. ILineSession and ITriangleOffsetter2 are IDisposable, so whoever owns them must
 * dispose them after use.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

internal interface ITriangleGenerator
{
	/// <summary>
	/// Returns IEnumerable rather than IList, so a caller that needs a count or indexing must
	/// materialize the result first.
	/// </summary>
	IEnumerable<ITriangle> GenerateTriangles(Document doc, SurfaceSourceRequest request, ExcavationOptions options);
	void GenerateTriangles(ILineSession session);
}
internal interface ITriangleNeighborFinder
{
	/// <summary>
	/// Takes an RTree of ITriangle, the kind ISpatialIndexFactory.BuildIndex can produce, together
	/// with an int depth.
	/// </summary>
	IList<ITriangle> FindNeighbors(Document doc, ITriangle triangle, RTree.RTree<ITriangle> index, int depth);
}
internal interface ILineSession : IDisposable
{
	TriangleLineCollector OpenLine(IRevitLine line);
	void CloseLine(TriangleLineCollector collector);
	void Reset();
}
internal interface ITriangleLineMapper
{
	/// <summary>
	/// Takes one dictionary entry: a triangle paired with a map from IRevitLine to lists of
	/// EnvPoint.
	/// </summary>
	IList<ITriangle> MapTriangleLines(Document doc, KeyValuePair<ITriangle, Dictionary<IRevitLine, List<EnvPoint>>> mapping);
}
internal interface ITriangleMerger
{
	IList<ITriangle> MergeTriangles(Document doc, IList<ITriangle> first, IList<ITriangle> second);
}
internal interface ITriangleBoundaryExtractor
{
	IList<IRevitLine> ExtractBoundaryLines(Document doc, IList<ITriangle> triangles);
}
internal interface ITriangleContainmentTest
{
	bool ContainsRegion(ITriangle triangle, IList<TriangleRegion> regions);
}
internal interface ITriangleFilter
{
	IList<ITriangle> FilterByElement(Document doc, IList<ITriangle> triangles, ElementId id);
	IList<ITriangle> FilterByFlag(Document doc, IList<ITriangle> triangles, bool flag);
}
internal interface ITriangleGroupBuilder
{
	IList<IList<ITriangle>> BuildTriangleGroups(ExcavationOptions options, IList<TriangleBorderSet> borders, TypeLevelResult typeLevel);
}
internal interface ITriangleEdgeApplier
{
	IList<ITriangle> ApplyEdges(Document doc, IList<ITriangle> triangles, IList<EnvLine> edges);
}
internal interface ITriangleBuildRunner
{
	void RunBuild(SurfaceSourceRequest request, ExcavationOptions options, ILineSession session);
}
internal interface ITriangleVertexQuery
{
	IList<ITriangle> FindTrianglesAtVertex(Document doc, IList<ITriangle> triangles, EnvPoint vertex);
	bool ContainsVertex(Document doc, IList<ITriangle> triangles, IList<ITriangle> candidates, EnvPoint vertex);
	/// <summary>
	/// Returns one double for a single vertex, while the other two members return a triangle list
	/// or a bool.
	/// </summary>
	double GetVertexHeight(Document doc, IList<ITriangle> triangles, EnvPoint vertex, bool flag);
}
internal interface ITriangleOffsetter2 : IDisposable
{
	IList<ITriangle> Offset(IList<ITriangle> triangles, double distance, bool flag);
	IList<IRevitLine> Offset(IList<IRevitLine> lines);
}
internal interface ITopographyTriangleSource
{
	IList<ITriangle> GetTriangles(Autodesk.Revit.DB.Architecture.TopographySurface surface);
}
internal interface ITriangleFromLinesBuilder
{
	IList<ITriangle> BuildTriangles(Document doc, IList<EnvLine> lines);
}
internal interface ITriangleProcessor
{
	IList<ITriangle> ProcessTriangles(Document doc, IList<ITriangle> triangles);
	IList<ITriangle> ProcessTriangles(Document doc, IList<ITriangle> triangles, bool flag);
	/// <summary>
	/// The three overloads differ only in their third argument: none, a bool, or a list of
	/// IVerticalBorder.
	/// </summary>
	IList<ITriangle> ProcessTriangles(Document doc, IList<ITriangle> triangles, IList<IVerticalBorder> borders);
}
internal interface ITriangleElementTrimmer
{
	void Trim(Autodesk.Revit.UI.UIApplication app);
	IList<ITriangle> Trim(IList<ITriangle> triangles, ElementId id);
	void Trim();
}
internal interface ITriangleCleaner
{
	IList<ITriangle> CleanTriangles(Document doc, IList<ITriangle> triangles);
}
internal interface ITriangleListFilter
{
	IList<ITriangle> FilterTriangles(IList<ITriangle> triangles);
	IList<ITriangle> SelectTriangles(IList<ITriangle> triangles);
}
