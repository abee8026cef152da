/*
 * Acts as the ITriangleOffsetter, using a surface helper, a spatial-index factory and a list
 * partitioner fixed at construction. Its nested types show the data it handles: a (line, triangle)
 * pair searched against an R-tree of lines within a tolerance, triangles grouped with point lists
 * per line, and selectors that unwrap task results of triangle groups into flat sequences.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using RTree;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Entities.VertexClasses;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

internal sealed class VerticalBorderBuilder : ITriangleOffsetter
{
	/// <summary>
	/// Stores the three services. The document field is not set here.
	/// </summary>
	public VerticalBorderBuilder(ISurfaceHelper surfaceHelper, ISpatialIndexFactory spatialIndexFactory, IListPartitioner listPartitioner)
	{
		this.surfaceHelper = surfaceHelper;
		this.spatialIndexFactory = spatialIndexFactory;
		this.listPartitioner = listPartitioner;
	}

	/// <summary>
	/// Pairs a triangle-line mapper with the builder.
	/// </summary>
	class BorderContext
	{
		public ITriangleLineMapper Step;

		public VerticalBorderBuilder Owner;
	}

	class PointHolder
	{
		public EnvPoint Point;
	}

	[Serializable]
	class TriangleSelectorCache
	{
		public static Func<ValueTuple<IRevitLine, ITriangle>, IRevitLine> LineOfTriangle;

		public static Func<ValueTuple<IRevitLine, ITriangle>, IRevitLine> TriangleOfLine;

		public static Func<IRevitLine, IEnumerable<EnvPoint>> LinePoints;

		/// <summary>
		/// Unwraps a task whose result is a list of (triangle, triangles) pairs into an enumerable
		/// of those pairs, ready for flattening.
		/// </summary>
		public static Func<Task<IList<ValueTuple<ITriangle, IList<ITriangle>>>>, IEnumerable<ValueTuple<ITriangle, IList<ITriangle>>>> TriangleGroupsAsync;

		/// <summary>
		/// Turns one (triangle, triangles) pair into a sequence of triangles.
		/// </summary>
		public static Func<ValueTuple<ITriangle, IList<ITriangle>>, IEnumerable<ITriangle>> TriangleSplitter;

		public static readonly TriangleSelectorCache Instance = new TriangleSelectorCache();
	}

	class TriangleGroupContext
	{
		/// <summary>
		/// A list of pairs rather than a dictionary, so the same triangle may appear more than
		/// once. Each triangle maps its lines to point lists.
		/// </summary>
		public IList<KeyValuePair<ITriangle, Dictionary<IRevitLine, List<EnvPoint>>>> TriangleGroups;

		public VerticalBorderBuilder Owner;
	}

	class DistancePoint
	{
		public EnvPoint Point;

		public double Distance;
	}

	/// <summary>
	/// Bundles one (line, triangle) pair with an R-tree of lines and a search tolerance, so every
	/// query for that pair uses the same tree and limit.
	/// </summary>
	class BorderSearchContext
	{
		public ValueTuple<IRevitLine, ITriangle> LineTriangle;

		public RTree<IRevitLine> Tree;

		public double Tolerance;

		public VerticalBorderBuilder Owner;
	}

	class VertexContext
	{
		public VerticalBorderBuilder Owner;

		public EnvPoint Point;
	}

	private readonly ISurfaceHelper surfaceHelper;

	private readonly ISpatialIndexFactory spatialIndexFactory;

	private readonly IListPartitioner listPartitioner;

	/// <summary>
	/// Mutable and null after construction until something else assigns it.
	/// </summary>
	private Document document;
}
