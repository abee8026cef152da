/*
 * Models a vertical border strip made either from two triangles or from a point list, with a
 * transform into a local frame. In that frame the strip spans Left..Right in X and Bottom..Top in
 * Y and lies on the plane Z = 0. Other borders report crossings through
 * Intersect(IVerticalBorder), which stores where the two bottom lines meet.
 * GetVerticalBordersAfterSplit then returns the border itself when nothing was stored, or splits
 * it at parameters derived from those points. Intersect(IRevitLine) finds where a line passes
 * through the strip's plane inside its bounds and returns that point in world coordinates.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Entities.VertexClasses;
using ResultingSurfaceIoC.Utils;

internal sealed partial class VerticalBorder : IVerticalBorder
{
	/// <summary>
	/// Initialize runs only after the points are built, and HostElementId is copied from the first
	/// triangle only, after Initialize.
	/// </summary>
	public VerticalBorder(ITriangle first, ITriangle second)
	{
		this.points = BuildPoints(first, second);
		this.Initialize();
		this.HostElementId = first.HostElementId;
	}

	/// <summary>
	/// The caller's list is kept by reference, not copied, so later edits to that list show through
	/// Points. This constructor does not set HostElementId itself.
	/// </summary>
	public VerticalBorder(IList<EnvPoint> points)
	{
		this.points = points;
		this.Initialize();
	}

	public EnvTransform Transform
	{
		get
		{
			return this.transform;
		}
	}

	public double Left
	{
		get
		{
			return this.left;
		}
	}

	public double Right
	{
		get
		{
			return this.right;
		}
	}

	public double Top
	{
		get
		{
			return this.top;
		}
	}

	public double Bottom
	{
		get
		{
			return this.bottom;
		}
	}

	public EnvPoint Center
	{
		get
		{
			return this.center;
		}
	}

	public uint Id
	{
		get
		{
			return this.id;
		}
	}

	public EnvTransform TransformInversed
	{
		get
		{
			return this.transformInversed;
		}
	}

	public IList<IRevitLine> Borders
	{
		get
		{
			return this.borders;
		}
	}

	public IRevitLine BottomLine
	{
		get
		{
			return this.bottomLine;
		}
	}

	public IRevitLine TopLine
	{
		get
		{
			return this.topLine;
		}
	}

	public IList<EnvPoint> Points
	{
		get
		{
			return this.points;
		}
	}

	/// <summary>
	/// The only settable property, so the host can be reassigned after construction.
	/// </summary>
	public Autodesk.Revit.DB.ElementId HostElementId
	{
		get
		{
			return this.hostElementId;
		}
		set
		{
			this.hostElementId = value;
		}
	}

	public Rectangle Rectangle
	{
		get
		{
			return this.rectangle;
		}
	}

	/// <summary>
	/// Only the two bottom lines are intersected. A null result is ignored, and a point is added
	/// without checking for duplicates.
	/// </summary>
	public void Intersect(IVerticalBorder border)
	{
		EnvPoint point = this.BottomLine.Intersect(border.BottomLine);

		if ( point == null )
		{
			return;
		}

		this.splitPoints.Add(item: point);
	}

	/// <summary>
	/// With no stored split points, the result is a one-element list holding this same instance
	/// rather than a copy.
	/// </summary>
	public IList<IVerticalBorder> GetVerticalBordersAfterSplit()
	{
		if ( !this.splitPoints.Any() )
		{
			return new List<IVerticalBorder>
			       {
				       this
			       };
		}

		var parameters = GetSplitParameters();

		return SplitAt(parameters);
	}

	/// <summary>
	/// Both end points (indices 0 and 1) are mapped into the local frame and sorted with the
	/// PointZKey selector, which is created on first use and then reused.
	/// </summary>
	public EnvPoint Intersect(IRevitLine line)
	{
		var points = Enumerable.Range(
		                        0,
		                        2)
		                   .Select(
		                           delegate(int index)
		                           {
			                           return line.GetEndPoint(index);
		                           })
		                   .Select(
		                           delegate(EnvPoint point)
		                           {
			                           return Transform.Inverse.OfPoint(point);
		                           })
		                   .OrderBy(
		                            BorderSelectorCache.PointZKey ?? (BorderSelectorCache.PointZKey = new Func<EnvPoint, double>(BorderSelectorCache.Instance.GetZ)))
		                   .ToList();

		// The line is rejected when both end points pass the non-negative test, or both pass the
		// non-positive test.
		if ( points.All(
		            BorderSelectorCache.IsPointNonNegative ?? (BorderSelectorCache.IsPointNonNegative = new Func<EnvPoint, bool>(BorderSelectorCache.Instance.IsNonNegative)))
		     || points.All(
		               BorderSelectorCache.IsPointNonPositive ?? (BorderSelectorCache.IsPointNonPositive = new Func<EnvPoint, bool>(BorderSelectorCache.Instance.IsNonPositive))) )
		{
			return null;
		}

		// A Z difference under 0.001 is treated as a line parallel to the plane. This also keeps
		// the ratio below from dividing by a value near zero.
		if ( Math.Abs(points[1].Z - points[0]
		                     .Z) < 0.001 )
		{
			return null;
		}

		// Example: Z values of -2 and 6 give ratio (0 - (-2)) / (6 - (-2)) = 0.25.
		var ratio  = ( 0 - points[0]
		                        .Z ) / ( points[1]
		                                 .Z - points[0]
		                                    .Z );
		// A unit direction times the full length is the whole segment vector, so this is linear
		// interpolation. With ratio 0.25 the point lies a quarter of the way from the lower end,
		// where Z becomes 0.
		var intersection = points[0]
		         + ( points[1] - points[0] ).Normalize() * points[0]
		                            .DistanceTo(points[1]) * ratio;

		// The bounds get 0.0001 of slack. With Left = 0, an X of -0.00005 is still accepted, while
		// -0.0002 returns null.
		if ( intersection.X < Left - 0.0001 || intersection.X > Right + 0.0001 )
		{
			return null;
		}

		if ( intersection.Y < Bottom - 0.0001 || intersection.Y > Top + 0.0001 )
		{
			return null;
		}

		// The local-frame point is mapped back through Transform, so callers receive world
		// coordinates.
		return Transform.OfPoint(intersection);
	}

	class CoordinateHolder
	{
		public double Offset;
	}

	class SplitPointHolder
	{
		public EnvPoint Point;
	}

	[Serializable]
	partial class BorderSelectorCache
	{
		/// <summary>
		/// Filled lazily by Intersect(IRevitLine) and kept static, so one delegate serves every
		/// border.
		/// </summary>
		public static Func<EnvPoint, double> PointZKey;

		public static Func<EnvPoint, bool> IsPointNonNegative;

		public static Func<EnvPoint, bool> IsPointNonPositive;

		public static Func<double, double> DoubleIdentity;

		public static Func<EnvPoint, double> PointXCoord;

		public static Func<double, double> DoubleNegate;

		public static Func<EnvPoint, double> PointYCoord;

		public static Func<double, double> DoubleSquare;

		public static Func<EnvPoint, double> PointDistanceToOrigin;

		public static Func<double, double> DoubleHalf;

		public static Func<EnvPoint, double> PointScaled;

		public static Func<double, double> DoubleAbs;

		public static Func<EnvPoint, double> PointWeight;

		public static Func<EnvPoint, double> PointFactor;

		public static Func<EnvPoint, double> PointOffset;

		public static Func<EnvPoint, double> PointRatio;

		public static Func<EnvPoint, double> PointLength;

		public static Func<EnvPoint, double> PointAngle;

		public static Func<EnvPoint, double> PointSquared;

		public static Func<EnvPoint, double> PointNormal;

		public static readonly BorderSelectorCache Instance = new BorderSelectorCache();
	}

	class ElevationHolder
	{
		public double Elevation;
	}

	class EndPointHolder
	{
		public EnvPoint Point;
	}

	class TriangleBorderContext
	{
		public List<EnvPoint> Points2;

		public ITriangle Triangle;
	}

	class IntersectionPointHolder
	{
		public EnvPoint Point;
	}

	private EnvTransform transform;

	private double left;

	private double right;

	private double top;

	private double bottom;

	private EnvPoint center;

	private uint id;

	private EnvTransform transformInversed;

	private IList<IRevitLine> borders;

	private IRevitLine bottomLine;

	private IRevitLine topLine;

	/// <summary>
	/// Readonly, but this only fixes the reference: the list it points to can still change.
	/// </summary>
	private readonly IList<EnvPoint> points;

	private Autodesk.Revit.DB.ElementId hostElementId;

	private Rectangle rectangle;

	/// <summary>
	/// Filled by Intersect(IVerticalBorder) and read by GetVerticalBordersAfterSplit. It is not
	/// assigned in either constructor body.
	/// </summary>
	private IList<EnvPoint> splitPoints;
}
