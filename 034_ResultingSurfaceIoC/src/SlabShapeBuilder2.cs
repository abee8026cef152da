/*
 * Builds topography elements from slab shape data through a set of injected services: geometry
 * transforming, point operations, spatial indexing, triangle surface building, line creation,
 * point-list simplifying, a geometry tool, surface helpers, finalizing and logging. All of these
 * are held in read-only fields. The document and a fractional factor are the only mutable
 * per-instance state. The nested context classes pair shared data (a point, a tolerance, an R-tree
 * of slab shape vertices, a list of ground lines) with the owning builder, so a delegate holding
 * one of them can reach both that data and the builder's services.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using RTree;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB.Architecture;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Entities.VertexClasses;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

internal sealed class SlabShapeBuilder2 : ITopoElementFactory
{
	/// <summary>
	/// Each argument is stored as given. No null check is made here, and the constructor does no
	/// other work.
	/// </summary>
	public SlabShapeBuilder2(IGeometryTransformer geometryTransformer, IEnvPointOperations pointOperations, ISpatialIndexFactory spatialIndexFactory, ITriangleSurfaceBuilder surfaceBuilder, ILineFactory lineFactory, IPointListSimplifier pointListSimplifier, GeometryTool geometryTool, ISurfaceHelper surfaceHelper, IFinalizable finalizable, INewLogger logger)
	{
		this.geometryTransformer = geometryTransformer;
		this.pointOperations = pointOperations;
		this.spatialIndexFactory = spatialIndexFactory;
		this.surfaceBuilder = surfaceBuilder;
		this.lineFactory = lineFactory;
		this.pointListSimplifier = pointListSimplifier;
		this.geometryTool = geometryTool;
		this.surfaceHelper = surfaceHelper;
		this.finalizable = finalizable;
		this.logger = logger;
	}

	/// <summary>
	/// Couples one point with the builder that owns it, for code that needs both.
	/// </summary>
	class SlabVertexContext
	{
		public SlabShapeBuilder2 Owner;

		public EnvPoint Point;
	}

	/// <summary>
	/// Carries a single tolerance value in a reference object, so several delegates can share the
	/// same number.
	/// </summary>
	class ToleranceHolder
	{
		public double Tolerance;
	}

	/// <summary>
	/// Static delegate slots plus one shared Instance. The slots start out null and, being static,
	/// are shared by every SlabShapeBuilder2 object and every thread.
	/// </summary>
	[Serializable]
	class SlabSelectorCache
	{
		/// <summary>
		/// Takes a (line, triangle) pair and yields a line, for projecting such pairs back to their
		/// lines.
		/// </summary>
		public static Func<ValueTuple<IRevitLine, ITriangle>, IRevitLine> TriangleLineSelector;

		public static Func<SlabShapeVertex, bool> IsVertexValid;

		/// <summary>
		/// Maps a (vertex, double) pair to a double.
		/// </summary>
		public static Func<ValueTuple<SlabShapeVertex, double>, double> VertexElevation;

		public static Func<Curve, IEnumerable<XYZ>> CurvePoints;

		public static Func<XYZ, EnvPoint> ToEnvPoint;

		public static Func<SlabShapeVertex, bool> IsVertexAbove;

		public static Func<ITriangle, ITriangle> TriangleCopy;

		public static Func<SlabShapeVertex, XYZ> VertexXyz;

		public static Func<string, bool> IsNameValid;

		public static Func<XYZ, EnvPoint> XyzToPoint;

		public static Func<XYZ, EnvPoint> XyzToEnvPoint;

		public static Func<EnvPoint, XYZ> PointToXyz;

		public static Func<IRevitLine, IRevitLine> LineCopy;

		public static Func<IRevitLine, bool> IsLineValid;

		public static Func<IRevitLine, EnvPoint> LineToPoint;

		public static Func<ITriangle, IEnumerable<EnvPoint>> TriangleToPoints;

		public static Func<EnvPoint, XYZ> PointToXyzCopy;

		public static Func<XYZ, double> XyzToDouble;

		public static readonly SlabSelectorCache Instance = new SlabSelectorCache();
	}

	/// <summary>
	/// Ties an R-tree of slab shape vertices to the builder, so lookups by rectangle can use the
	/// builder's services.
	/// </summary>
	class SlabTreeContext
	{
		public RTree<SlabShapeVertex> Tree;

		public SlabShapeBuilder2 Owner;
	}

	/// <summary>
	/// Binds a list of ground lines to the builder. The list is held by reference, so changes made
	/// through it are seen by every holder.
	/// </summary>
	class BorderListContext
	{
		public IList<GroundLine> Lines;

		public SlabShapeBuilder2 Owner;
	}

	class VertexPointHolder
	{
		public EnvPoint Point;
	}

	private readonly IGeometryTransformer geometryTransformer;

	private readonly IEnvPointOperations pointOperations;

	private readonly ISpatialIndexFactory spatialIndexFactory;

	private readonly ITriangleSurfaceBuilder surfaceBuilder;

	private readonly ILineFactory lineFactory;

	private readonly IPointListSimplifier pointListSimplifier;

	private readonly GeometryTool geometryTool;

	private readonly ISurfaceHelper surfaceHelper;

	private readonly IFinalizable finalizable;

	private readonly INewLogger logger;

	/// <summary>
	/// Not readonly and not set by the constructor, so it is null until some other member of the
	/// class assigns it.
	/// </summary>
	private Document document;

	/// <summary>
	/// Equals 1/6 to double precision. It is a mutable instance field rather than a constant, so
	/// each builder carries its own copy.
	/// </summary>
	private double fraction = 0.16666666666666666;
}
