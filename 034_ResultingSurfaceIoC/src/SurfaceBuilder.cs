/*
 * Acts as the ILineOffsetter, relying on a line splitter, point operations, a spatial-index
 * factory and a logger, all fixed at construction. Its nested context types show the data it works
 * with: lines paired with distances, an R-tree of lines, an R-tree of points with a neighbour map
 * and a tolerance, and a line with start and end points at given distances along it.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using RTree;
using System;
using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Entities.VertexClasses;
using ResultingSurfaceIoC.Utils;
using Line = ResultingSurfaceIoC.Entities.LineNS.Line;

internal sealed class SurfaceBuilder : ILineOffsetter
{
	/// <summary>
	/// Stores the four services unchanged. The class keeps no other per-instance state.
	/// </summary>
	public SurfaceBuilder(
		IRevitLineSplitter lineSplitter,
		IEnvPointOperations pointOperations,
		ISpatialIndexFactory spatialIndexFactory,
		INewLogger logger)
	{
		this.lineSplitter = lineSplitter;
		this.pointOperations = pointOperations;
		this.spatialIndexFactory = spatialIndexFactory;
		this.logger = logger;
	}

	/// <summary>
	/// Pairs a line with one distance value, for ranking or picking lines by that distance.
	/// </summary>
	class LineDistance
	{
		public IRevitLine Line;

		public double Distance;
	}

	class LineTreeContext
	{
		public RTree<IRevitLine> Tree;

		public SurfaceBuilder Owner;
	}

	[Serializable]
	class LineSelectorCache
	{
		public static Func<IRevitLine, IEnumerable<EnvPoint>> LinePointsSelector;

		public static Func<EnvPoint, bool> IsPointValid;

		public static Func<EnvPoint, bool> IsPointInRange;

		/// <summary>
		/// From a (point, (point, distance)) tuple, picks out the distance. ClosestPointSelector
		/// picks the inner point from the same shape.
		/// </summary>
		public static Func<ValueTuple<EnvPoint, ValueTuple<EnvPoint, double>>, double> PointDistanceSelector;

		public static Func<ValueTuple<EnvPoint, ValueTuple<EnvPoint, double>>, EnvPoint> ClosestPointSelector;

		public static readonly LineSelectorCache Instance = new LineSelectorCache();
	}

	class PointListPair
	{
		public IList<EnvPoint> Points;

		public IList<EnvPoint> OtherPoints;
	}

	/// <summary>
	/// Neighbors maps each point to a HashSet, so any neighbour is recorded at most once per point.
	/// Tolerance travels with the tree and map, so every lookup through this context uses the same
	/// value.
	/// </summary>
	class PointGraphContext
	{
		public RTree<EnvPoint> Tree;

		public Dictionary<EnvPoint, HashSet<EnvPoint>> Neighbors;

		public double Tolerance;

		public SurfaceBuilder Owner;
	}

	class LineContext
	{
		public SurfaceBuilder Owner;

		public IRevitLine Line;
	}

	/// <summary>
	/// Holds a line with a start and an end point, each paired with its own distance.
	/// </summary>
	class LineIntersectionContext
	{
		public IRevitLine Line;

		public double StartDistance;

		public EnvPoint StartPoint;

		public double EndDistance;

		public EnvPoint EndPoint;
	}

	/// <summary>
	/// Its Owner is the point-operations service, not the builder, paired with a point-to-point
	/// converter.
	/// </summary>
	class TransformContext
	{
		public IEnvPointOperations Owner;

		public Func<EnvPoint, EnvPoint> Converter;
	}

	private readonly IRevitLineSplitter lineSplitter;

	private readonly IEnvPointOperations pointOperations;

	private readonly ISpatialIndexFactory spatialIndexFactory;

	private readonly INewLogger logger;
}
