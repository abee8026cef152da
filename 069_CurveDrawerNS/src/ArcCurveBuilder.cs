/*
 * Holds the inputs and result of an arc-building step: a Revit document, two input curves, a
 * result curve and a CurveProvider. Of these, only resultCurve can be reassigned. The nested
 * classes are small holders: single points, lines and curves, arcs with a radius, and point and
 * length lists grouped with arcs, lines or two curves. MathFuncCache pairs one shared instance
 * with static delegate slots typed for intersection results, angles and scalar functions. Static
 * fields without initializers, these slots stay null until something assigns them.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed class ArcCurveBuilder
{
	private readonly Autodesk.Revit.DB.Document document;

	private readonly Autodesk.Revit.DB.Curve firstCurve;

	private readonly Autodesk.Revit.DB.Curve secondCurve;

	/// <summary>
	/// The input curves are readonly and so stay fixed once set, while the result field can be
	/// replaced any number of times.
	/// </summary>
	private Autodesk.Revit.DB.Curve resultCurve;

	private readonly CurveProvider curveProvider;

	private sealed class StartPointContext
	{
		public XYZ point;
	}

	private sealed class EndPointContext
	{
		public XYZ point;
	}

	/// <summary>
	/// Keeps a point list, two arcs and a list of lengths together in one object.
	/// </summary>
	private sealed class ArcPointsContext
	{
		public List<XYZ> points;

		public Arc firstArc;

		public Arc secondArc;

		public List<double> lengths;
	}

	private sealed class LineContext
	{
		public Line line;
	}

	[Serializable]
	private sealed class MathFuncCache
	{
		public static readonly MathFuncCache Instance = new MathFuncCache();

		/// <summary>
		/// The three intersection slots share one shape, from an IntersectionResult to an XYZ.
		/// </summary>
		public static Func<IntersectionResult, XYZ> FirstIntersection;

		public static Func<IntersectionResult, XYZ> SecondIntersection;

		public static Func<IntersectionResult, XYZ> ThirdIntersection;

		public static Func<double, double> ToRadians;

		public static Func<double, double> ToDegrees;

		public static Func<bool, bool> IsClockwise;

		public static Func<double, double> Normalize;

		public static Func<bool, bool> IsValidAngle;

		public static Func<double, double> Clamp;

		public static Func<double, double> Round;

		public static Func<double, double> Square;

		public static Func<double, double> Cube;

		public static Func<double, double> Half;

		public static Func<double, double> Double;

		public static Func<bool, bool> IsPositive;

		public static Func<double, double> Negate;

		public static Func<bool, bool> IsZero;

		public static Func<double, double> Reciprocal;

		public static Func<double, double> SquareRoot;

		public static Func<double, double> Absolute;

		public static Func<double, double> Ceiling;
	}

	private sealed class LinesContext
	{
		public List<XYZ> points;

		public Line lineA;

		public Line lineB;
	}

	private sealed class ArcContext
	{
		public Arc arc;

		public double radius;
	}

	/// <summary>
	/// Carries a back reference to its ArcCurveBuilder in owner, beside its own two curve fields,
	/// two scalar values and point and length lists, so holders of it can reach the builder.
	/// </summary>
	private sealed class FilletContext
	{
		public List<XYZ> points;

		public Autodesk.Revit.DB.Curve firstCurve;

		public ArcCurveBuilder owner;

		public double valueOne;

		public Autodesk.Revit.DB.Curve secondCurve;

		public double valueTwo;

		public List<double> lengths;
	}

	private sealed class PointA
	{
		public XYZ point;
	}

	private sealed class PointB
	{
		public XYZ point;
	}

	private sealed class ArcRadiusContext
	{
		public Arc arc;

		public double radius;
	}

	private sealed class PointC
	{
		public XYZ point;
	}

	private sealed class LineB
	{
		public Line line;
	}

	private sealed class CurveContext
	{
		public Autodesk.Revit.DB.Curve curve;
	}

	private sealed class LineC
	{
		public Line line;
	}
}
