/*
 * Creates Revit model curves and rebuilds curve geometry: it draws curves on sketch planes, moves
 * a curve so one coordinate takes a fixed value, flattens it to a height, swaps two axes, and
 * merges bounding boxes. CreateModelCurves breaks a HermiteSpline into straight tessellation
 * segments and draws each one. Other curves are drawn whole, and their end points can be marked
 * with circles through DrawCurveOnPlane. The sketch plane comes from GetCurveNormal unless the
 * caller passes one. The rebuilders follow one pattern: an ellipse is recreated about a moved
 * center, a spline from its moved tessellated points, a cyclic curve as a three-point arc, and any
 * other curve as a line between its end points. Methods that add elements to doc must run inside
 * an open Revit transaction.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

[StandardModule]
internal static class RevitCurveHelpers
{
	public static string EmptyText = string.Empty;

	public static prjNumberArray.clNASet NumberSet = new prjNumberArray.clNASet();

	public static bool IsEnabled = false;

	/// <summary>
	/// Returns the ids of the model curves it created. Any segment or curve that throws is skipped,
	/// so the list may be short or empty. The ids of the end-marker arcs are not added to the list.
	/// A non-null plane replaces the computed plane. Each new curve takes the source curve's line
	/// style when that style id resolves to an element.
	/// </summary>
	public static List<ElementId> CreateModelCurves(Document doc, Curve curve, bool markEnds, Plane plane)
	{
		List<ElementId> ids = new List<ElementId>();
		List<ElementId> list;
		if (curve.GetType() == typeof(HermiteSpline))
		{
			// The upper bound is Count-2 so that index i+1 stays in range. For example, 5
			// tessellated points give segments i = 0..3.
			int num = checked(curve.Tessellate().Count - 2);
			for (int i = 0; i <= num; i = checked(i + 1))
			{
				try
				{
					Line segment = Line.CreateBound(curve.Tessellate()[i], curve.Tessellate()[checked(i + 1)]);
					segment.CreateOffset(1.0, new XYZ(0.0, 0.0, 1.0));
					// The normal comes from the whole curve, not from this segment, so every
					// segment shares one plane orientation.
					Plane sketchPlaneGeometry = Plane.CreateByNormalAndOrigin(GetCurveNormal(curve), segment.Origin);
					if (!Information.IsNothing(plane))
					{
						sketchPlaneGeometry = plane;
					}
					SketchPlane sketchPlane = SketchPlane.Create(doc, sketchPlaneGeometry);
					ModelCurve modelCurve = doc.Create.NewModelCurve(segment, sketchPlane);
					ids.Add(modelCurve.Id);
					if (!Information.IsNothing(doc.GetElement(curve.GraphicsStyleId)))
					{
						modelCurve.LineStyle = doc.GetElement(curve.GraphicsStyleId);
					}
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
			}
			list = ids;
		}
		else
		{
			try
			{
				Line obj = Line.CreateBound(curve.GetEndPoint(0), curve.GetEndPoint(1));
				obj.CreateOffset(1.0, new XYZ(0.0, 0.0, 1.0));
				Plane sketchPlaneGeometry = Plane.CreateByNormalAndOrigin(GetCurveNormal(curve), obj.Origin);
				if (!Information.IsNothing(plane))
				{
					sketchPlaneGeometry = plane;
				}
				SketchPlane sketchPlane = SketchPlane.Create(doc, sketchPlaneGeometry);
				// The original curve is drawn here. The chord line obj only supplies the origin of
				// the plane.
				ModelCurve modelCurve = doc.Create.NewModelCurve(curve, sketchPlane);
				ids.Add(modelCurve.Id);
				if (!Information.IsNothing(doc.GetElement(curve.GraphicsStyleId)))
				{
					modelCurve.LineStyle = doc.GetElement(curve.GraphicsStyleId);
				}
			}
			catch (Exception ex3)
			{
				ProjectData.SetProjectError(ex3);
				ProjectData.ClearProjectError();
			}
			// Each end gets a full circle in the XY plane, made of two arcs spanning 1°–10° and
			// 10°–361°. The radius is 1.5 at the start and 0.5 at the end. These calls sit outside
			// the try, so a failure here propagates to the caller.
			if (markEnds)
			{
				Arc startArc1 = Arc.Create(curve.GetEndPoint(0), 1.5, ToRadians(1.0), ToRadians(10.0), XYZ.BasisX, XYZ.BasisY);
				Arc startArc2 = Arc.Create(curve.GetEndPoint(0), 1.5, ToRadians(10.0), ToRadians(361.0), XYZ.BasisX, XYZ.BasisY);
				DrawCurveOnPlane(doc, startArc1, null);
				DrawCurveOnPlane(doc, startArc2, null);
				Arc endArc1 = Arc.Create(curve.GetEndPoint(1), 0.5, ToRadians(1.0), ToRadians(10.0), XYZ.BasisX, XYZ.BasisY);
				Arc endArc2 = Arc.Create(curve.GetEndPoint(1), 0.5, ToRadians(10.0), ToRadians(361.0), XYZ.BasisX, XYZ.BasisY);
				DrawCurveOnPlane(doc, endArc1, null);
				DrawCurveOnPlane(doc, endArc2, null);
			}
			list = ids;
		}
		return list;
	}

	/// <summary>
	/// Example: 180 degrees gives π. ToDegrees is its inverse.
	/// </summary>
	public static double ToRadians(double degrees)
	{
		return degrees * Math.PI / 180.0;
	}

	public static double ToDegrees(double radians)
	{
		return 180.0 * radians / Math.PI;
	}

	/// <summary>
	/// With a null plane, it uses a horizontal plane through the curve's start point, so the curve
	/// must lie at that height.
	/// </summary>
	public static void DrawCurveOnPlane(Document doc, Curve curve, Plane plane)
	{
		Plane val = Plane.CreateByNormalAndOrigin(new XYZ(0.0, 0.0, 1.0), curve.GetEndPoint(0));
		if (!Information.IsNothing(plane))
		{
			val = plane;
		}
		SketchPlane sketchPlane = SketchPlane.Create(doc, val);
		doc.Create.NewModelCurve(curve, sketchPlane);
	}

	/// <summary>
	/// Uses a plane of constant X through the start point, so only curves lying in x = start.X fit
	/// on it.
	/// </summary>
	public static void DrawCurve(Document doc, Curve curve)
	{
		Plane val = Plane.CreateByNormalAndOrigin(XYZ.BasisX, curve.GetEndPoint(0));
		SketchPlane sketchPlane = SketchPlane.Create(doc, val);
		doc.Create.NewModelCurve(curve, sketchPlane);
	}

	/// <summary>
	/// Uses the chord from the first to the last tessellated point. For a two-point line, the chord
	/// is crossed with Z, or with Y when it is vertical (|dx|+|dy| ≤ 1e-9). For example, a chord of
	/// (3,0,0) × Z gives (0,-3,0), which normalizes to (0,-1,0).
	/// </summary>
	private static XYZ GetCurveNormal(Curve curve)
	{
		double num = 1E-09;
		IList<XYZ> points = curve.Tessellate();
		int count = points.Count;
		XYZ start = points[0];
		XYZ end = points[checked(count - 1)];
		XYZ direction = end - start;
		XYZ normal = null;
		if (2 == count)
		{
			double num2 = Math.Abs(direction.X) + Math.Abs(direction.Y);
			XYZ axis = ((num2 > num) ? XYZ.BasisZ : XYZ.BasisY);
			normal = direction.CrossProduct(axis).Normalize();
		}
		else
		{
			// Takes the first interior point that is not collinear with the chord. If every
			// interior point is collinear, the zero-length last cross product is returned without
			// normalizing.
			for (int i = 1; i < checked(count - 1); i = checked(i + 1))
			{
				XYZ offset = points[i] - start;
				normal = direction.CrossProduct(offset);
				if (!normal.IsZeroLength())
				{
					normal = normal.Normalize();
					break;
				}
			}
		}
		return normal;
	}

	/// <summary>
	/// Starts from the view's own bounding box and widens only X and Y to cover each element's box
	/// in that view. Elements with no box are skipped. For example, a view spanning X 0..10 plus an
	/// element reaching X 12 gives a maximum X of 12. Z always comes from the view.
	/// </summary>
	public static BoundingBoxXYZ GetCombinedBoundingBox(Document doc, View view, List<Element> elements)
	{
		double num = view.get_BoundingBox(view).Max.X;
		double num2 = view.get_BoundingBox(view).Max.Y;
		double num3 = view.get_BoundingBox(view).Min.X;
		double num4 = view.get_BoundingBox(view).Min.Y;
		foreach (Element current in elements)
		{
			BoundingBoxXYZ boundingBox = current.get_BoundingBox(view);
			if (!Information.IsNothing(boundingBox))
			{
				if (boundingBox.Max.X > num)
				{
					num = boundingBox.Max.X;
				}
				if (boundingBox.Max.Y > num2)
				{
					num2 = boundingBox.Max.Y;
				}
				if (boundingBox.Min.X < num3)
				{
					num3 = boundingBox.Min.X;
				}
				if (boundingBox.Min.Y < num4)
				{
					num4 = boundingBox.Min.Y;
				}
			}
		}
		BoundingBoxXYZ val = new BoundingBoxXYZ();
		val.Max = new XYZ(num, num2, view.get_BoundingBox(view).Max.Z);
		val.Min = new XYZ(num3, num4, view.get_BoundingBox(view).Min.Z);
		return val;
	}

	/// <summary>
	/// Compares X and Y only; Z is ignored. It adds half a unit of the next decimal place before
	/// rounding. For example, digits 2 gives an offset of 0.005, so 1.234 and 1.236 become 1.239
	/// and 1.241, which both round to 1.24 and count as equal.
	/// </summary>
	public static bool ArePointsEqual(XYZ first, XYZ second, int digits)
	{
		bool result = default(bool);
		double offset = 5.0 * Math.Pow(10.0, checked(0 - digits - 1));
		result = (Math.Round(first.X + offset, digits) == Math.Round(second.X + offset, digits) && Math.Round(first.Y + offset, digits) == Math.Round(second.Y + offset, digits));
		return result;
	}

	/// <summary>
	/// Sets the X coordinate to value, whatever the name. An ellipse keeps its radii, directions
	/// and parameters, and only its center's X moves. Ellipses are tested before IsCyclic.
	/// </summary>
	public static Curve SetCurveZ(Curve curve, double value, string axis)
	{
		Curve result = null;
		Ellipse val;
		if (curve.GetType() == typeof(Ellipse))
		{
			val = (Ellipse)curve;
			result = Ellipse.CreateCurve(WithX(val.Center, value), val.RadiusX, val.RadiusY, val.XDirection, val.YDirection, val.GetEndParameter(0), val.GetEndParameter(1));
		}
		else
		{
			if (curve.GetType() != typeof(HermiteSpline))
			{
				// The arc runs from tessellation point 0 to the last point and passes through
				// point 1, which lies on the arc between them.
				if (curve.IsCyclic)
				{
					XYZ val2 = new XYZ(value, curve.Tessellate()[1].Y, curve.Tessellate()[1].Z);
					XYZ val3 = new XYZ(value, curve.Tessellate()[0].Y, curve.Tessellate()[0].Z);
					XYZ val4 = checked(new XYZ(value, curve.Tessellate()[curve.Tessellate().Count - 1].Y, curve.Tessellate()[curve.Tessellate().Count - 1].Z));
					result = Arc.Create(val3, val4, val2);
				}
				else
				{
					XYZ endPoint = new XYZ(value, curve.Tessellate()[0].Y, curve.Tessellate()[0].Z);
					XYZ endPoint2 = checked(new XYZ(value, curve.Tessellate()[curve.Tessellate().Count - 1].Y, curve.Tessellate()[curve.Tessellate().Count - 1].Z));
					result = Line.CreateBound(endPoint, endPoint2);
				}
				return result;
			}
			HermiteSpline val5 = (HermiteSpline)curve;
			List<XYZ> val6 = new List<XYZ>();
			int num = checked(val5.Tessellate().Count - 1);
			for (int i = 0; i <= num; i = checked(i + 1))
			{
				val6.Add(WithX(val5.Tessellate()[i], value));
			}
			// false makes the rebuilt spline non-periodic.
			result = HermiteSpline.Create(val6, false);
		}
		return result;
	}

	/// <summary>
	/// Sets the Y coordinate to value, with the same branching as SetCurveZ.
	/// </summary>
	public static Curve SetCurveX(Curve curve, double value, string axis)
	{
		Curve result = null;
		Ellipse val;
		if (curve.GetType() == typeof(Ellipse))
		{
			val = (Ellipse)curve;
			result = Ellipse.CreateCurve(WithY(val.Center, value), val.RadiusX, val.RadiusY, val.XDirection, val.YDirection, val.GetEndParameter(0), val.GetEndParameter(1));
		}
		else
		{
			if (curve.GetType() != typeof(HermiteSpline))
			{
				if (curve.IsCyclic)
				{
					XYZ val2 = new XYZ(curve.Tessellate()[1].X, value, curve.Tessellate()[1].Z);
					XYZ val3 = new XYZ(curve.Tessellate()[0].X, value, curve.Tessellate()[0].Z);
					XYZ val4 = checked(new XYZ(curve.Tessellate()[curve.Tessellate().Count - 1].X, value, curve.Tessellate()[curve.Tessellate().Count - 1].Z));
					result = Arc.Create(val3, val4, val2);
				}
				else
				{
					XYZ endPoint = new XYZ(curve.Tessellate()[0].X, value, curve.Tessellate()[0].Z);
					XYZ endPoint2 = checked(new XYZ(curve.Tessellate()[curve.Tessellate().Count - 1].X, value, curve.Tessellate()[curve.Tessellate().Count - 1].Z));
					result = Line.CreateBound(endPoint, endPoint2);
				}
				return result;
			}
			HermiteSpline val5 = (HermiteSpline)curve;
			List<XYZ> val6 = new List<XYZ>();
			int num = checked(val5.Tessellate().Count - 1);
			for (int i = 0; i <= num; i = checked(i + 1))
			{
				val6.Add(WithY(val5.Tessellate()[i], value));
			}
			result = HermiteSpline.Create(val6, false);
		}
		return result;
	}

	/// <summary>
	/// Sets the Z coordinate to value, with the same branching as SetCurveZ.
	/// </summary>
	public static Curve SetCurveY(Curve curve, double value, string axis)
	{
		Curve result = null;
		Ellipse val;
		if (curve.GetType() == typeof(Ellipse))
		{
			val = (Ellipse)curve;
			result = Ellipse.CreateCurve(WithZ(val.Center, value), val.RadiusX, val.RadiusY, val.XDirection, val.YDirection, val.GetEndParameter(0), val.GetEndParameter(1));
		}
		else
		{
			if (curve.GetType() != typeof(HermiteSpline))
			{
				if (curve.IsCyclic)
				{
					XYZ val2 = new XYZ(curve.Tessellate()[1].X, curve.Tessellate()[1].Y, value);
					XYZ val3 = new XYZ(curve.Tessellate()[0].X, curve.Tessellate()[0].Y, value);
					XYZ val4 = checked(new XYZ(curve.Tessellate()[curve.Tessellate().Count - 1].X, curve.Tessellate()[curve.Tessellate().Count - 1].Y, value));
					result = Arc.Create(val3, val4, val2);
				}
				else
				{
					XYZ endPoint = new XYZ(curve.Tessellate()[0].X, curve.Tessellate()[0].Y, value);
					XYZ endPoint2 = checked(new XYZ(curve.Tessellate()[curve.Tessellate().Count - 1].X, curve.Tessellate()[curve.Tessellate().Count - 1].Y, value));
					result = Line.CreateBound(endPoint, endPoint2);
				}
				return result;
			}
			HermiteSpline val5 = (HermiteSpline)curve;
			List<XYZ> val6 = new List<XYZ>();
			int num = checked(val5.Tessellate().Count - 1);
			for (int i = 0; i <= num; i = checked(i + 1))
			{
				val6.Add(WithZ(val5.Tessellate()[i], value));
			}
			result = HermiteSpline.Create(val6, false);
		}
		return result;
	}

	/// <summary>
	/// Moves the curve to height z and rounds X and Y to digits places. For example, (1.23456, 2.5,
	/// 7) with digits 2 and z 0 becomes (1.23, 2.5, 0). Cyclic curves become an arc through
	/// tessellation points 0, last and 1. Every other curve becomes a line.
	/// </summary>
	public static Curve FlattenCurve(Curve curve, double z, int digits)
	{
		Curve result;
		if (curve.IsCyclic)
		{
			XYZ val = new XYZ(Math.Round(curve.Tessellate()[1].X, digits), Math.Round(curve.Tessellate()[1].Y, digits), z);
			XYZ val2 = new XYZ(Math.Round(curve.Tessellate()[0].X, digits), Math.Round(curve.Tessellate()[0].Y, digits), z);
			XYZ end = checked(new XYZ(Math.Round(curve.Tessellate()[curve.Tessellate().Count - 1].X, digits), Math.Round(curve.Tessellate()[curve.Tessellate().Count - 1].Y, digits), z));
			result = Arc.Create(val2, end, val);
		}
		else
		{
			XYZ val3 = new XYZ(Math.Round(curve.Tessellate()[0].X, digits), Math.Round(curve.Tessellate()[0].Y, digits), z);
			XYZ val4 = checked(new XYZ(Math.Round(curve.Tessellate()[curve.Tessellate().Count - 1].X, digits), Math.Round(curve.Tessellate()[curve.Tessellate().Count - 1].Y, digits), z));
			result = Line.CreateBound(val3, val4);
		}
		return result;
	}

	public static XYZ WithZ(XYZ point, double value)
	{
		return new XYZ(point.X, point.Y, value);
	}

	public static XYZ WithX(XYZ point, double value)
	{
		return new XYZ(value, point.Y, point.Z);
	}

	public static XYZ WithY(XYZ point, double value)
	{
		return new XYZ(point.X, value, point.Z);
	}

	/// <summary>
	/// Rebuilds the curve reflected across the plane y = z. A cyclic curve is rebuilt as an arc
	/// through the tessellation point at index Round(Count/2.0). Math.Round rounds to even, so
	/// Count 7 gives index 4 and Count 5 gives index 2. Any other curve becomes a line between its
	/// swapped end points.
	/// </summary>
	public static Curve SwapYZCurve(Curve curve)
	{
		XYZ start = SwapYZ(curve.GetEndPoint(0));
		XYZ end = SwapYZ(curve.GetEndPoint(1));
		if (curve.IsCyclic)
		{
			XYZ val = SwapYZ(curve.Tessellate()[checked((int)Math.Round(curve.Tessellate().Count / 2.0))]);
			return Arc.Create(start, end, val);
		}
		return Line.CreateBound(start, end);
	}

	public static Curve SwapXZCurve(Curve curve)
	{
		XYZ start = SwapXZ(curve.GetEndPoint(0));
		XYZ end = SwapXZ(curve.GetEndPoint(1));
		if (curve.IsCyclic)
		{
			XYZ val = SwapXZ(curve.Tessellate()[checked((int)Math.Round(curve.Tessellate().Count / 2.0))]);
			return Arc.Create(start, end, val);
		}
		return Line.CreateBound(start, end);
	}

	/// <summary>
	/// Unlike the Y/Z and X/Z versions, this one keeps a HermiteSpline. It swaps each point of the
	/// tessellation list in place and builds a non-periodic spline from them.
	/// </summary>
	public static Curve SwapXYCurve(Curve curve)
	{
		XYZ val = SwapXY(curve.GetEndPoint(0));
		XYZ val2 = SwapXY(curve.GetEndPoint(1));
		if (curve.GetType() == typeof(HermiteSpline))
		{
			List<XYZ> val3 = (List<XYZ>)curve.Tessellate();
			int num = checked(val3.Count - 1);
			for (int i = 0; i <= num; i = checked(i + 1))
			{
				val3[i] = SwapXY(val3[i]);
			}
			return HermiteSpline.Create(val3, false);
		}
		if (curve.IsCyclic)
		{
			XYZ val4 = SwapXY(curve.Tessellate()[checked((int)Math.Round(curve.Tessellate().Count / 2.0))]);
			return Arc.Create(val, val2, val4);
		}
		return Line.CreateBound(val, val2);
	}

	/// <summary>
	/// Reflects the point across the plane x = y. SwapXZ and SwapYZ do the same across x = z and y
	/// = z.
	/// </summary>
	public static XYZ SwapXY(XYZ point)
	{
		return new XYZ(point.Y, point.X, point.Z);
	}

	public static XYZ SwapXZ(XYZ point)
	{
		return new XYZ(point.Z, point.Y, point.X);
	}

	public static XYZ SwapYZ(XYZ point)
	{
		return new XYZ(point.X, point.Z, point.Y);
	}
}
