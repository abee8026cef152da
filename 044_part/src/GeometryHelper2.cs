/*
 * Static geometry helpers over Revit curves, points and planes: a normal taken from a curve's
 * tessellation, chaining and grouping of curves whose ends meet, thinning of point lists by
 * distance, and projection of points onto planes. The methods are mostly independent.
 * SimplifyPoints runs RevitExtensions.DistinctRoundedList and then RemoveNearbyPoints, and
 * ProjectOntoPlane builds on GetSignedDistance. BuildCurveLoops reads the short-curve tolerance
 * from RevitSession.RevitApplication, so RevitSession.Initialize must have run before it.
 * OrderCurvesByConnection and TryAttachCurve change the lists they are given in place.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class GeometryHelper2
{
	/// <summary>
	/// Finds a vector perpendicular to the curve from its tessellation points, using the chord from
	/// the first to the last point.
	/// </summary>
	public static XYZ GetCurveNormal(Curve curve)
	{
		List<XYZ> source = curve.Tessellate().ToList<XYZ>();
		int count = source.Count;
		XYZ direction = source.Last<XYZ>() - source.First<XYZ>();
		XYZ normal = null;
		if (count.Equals(2))
		{
			// A straight curve tessellates to two points, so any perpendicular will do. The chord
			// is crossed with Z, or with Y when it is vertical (|X|+|Y| ≤ 1e-9) and crossing with
			// Z would give zero. For the chord (1,0,0), the result is (1,0,0)×(0,0,1) = (0,-1,0).
			double planarLength = Math.Abs(direction.X) + Math.Abs(direction.Y);
			XYZ axis;
			if (planarLength <= 1E-09)
			{
				axis = XYZ.BasisY;
			}
			else
			{
				axis = XYZ.BasisZ;
			}
			normal = direction.CrossProduct(axis).Normalize();
		}
		else
		{
			// Uses the first interior point that lies off the chord line, so for a planar curve
			// the result is that plane's normal. If every interior point is collinear, normal
			// keeps the last zero-length cross product, unnormalized.
			for (int i = 1; i < count - 1; i++)
			{
				XYZ offset = source[i] - source.First<XYZ>();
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

	public static bool IsSamePoint(XYZ first, XYZ second)
	{
		return first.IsAlmostEqualTo(second);
	}

	/// <summary>
	/// Groups curves into loops in input order. Each curve joins the first loop whose last curve
	/// ends where the curve starts; otherwise it opens a new loop. Curves are never reordered or
	/// reversed, so a curve that meets only a loop's start, or a loop made later, opens its own
	/// loop.
	/// </summary>
	public static List<CurveLoop> BuildCurveLoops(List<Curve> curves)
	{
		List<CurveLoop> list = new List<CurveLoop>();
		double num = 0.01;
		for (int i = 0; i < curves.Count; i++)
		{
			bool flag = false;
			foreach (CurveLoop curveLoop in list)
			{
				XYZ endPoint = curveLoop.Last<Curve>().GetEndPoint(1);
				bool flag2 = curves[i].GetEndPoint(0).IsAlmostEqualTo(endPoint);
				if (flag2)
				{
					flag = true;
					curveLoop.Append(curves[i]);
					break;
				}
				// A start within 0.01 of the loop end that is not almost equal would break
				// CurveLoop continuity. In that case the curve is replaced by a straight line from
				// the loop end to its second tessellation point, which is the end point for a
				// Line. Both checks keep the lengths at or above ShortCurveTolerance, since
				// Line.CreateBound rejects shorter lines.
				double num2 = curves[i].GetEndPoint(0).DistanceTo(endPoint);
				bool flag3 = num2 < num;
				if (flag3)
				{
					num2 = endPoint.DistanceTo(curves[i].GetEndPoint(1));
					bool flag4 = num2 >= RevitSession.RevitApplication.ShortCurveTolerance;
					if (flag4)
					{
						List<XYZ> list2 = curves[i].Tessellate().ToList<XYZ>();
						list2.RemoveAt(0);
						list2.Insert(0, endPoint);
						bool flag5 = list2[0].DistanceTo(list2[1]) >= RevitSession.RevitApplication.ShortCurveTolerance;
						if (flag5)
						{
							Line line = Line.CreateBound(list2[0], list2[1]);
							flag = true;
							curveLoop.Append(line);
							break;
						}
					}
				}
			}
			bool flag6 = !flag;
			if (flag6)
			{
				CurveLoop curveLoop2 = new CurveLoop();
				curveLoop2.Append(curves[i]);
				list.Add(curveLoop2);
			}
		}
		list = (from x in list
				where x.Any<Curve>()
				select x).ToList<CurveLoop>();
		return list;
	}

	/// <summary>
	/// Chains curves end to start in place. For curve i it moves into slot i+1 the first later
	/// curve whose start lies within num of curve i's end, or a reversed copy of one whose end
	/// does. For example, [A, C, B] with A's end at B's start becomes [A, B, C].
	/// </summary>
	public static List<Curve> OrderCurvesByConnection(List<Curve> curves)
	{
		List<Curve> result;
		bool flag = curves.Count.Equals(0) || curves.Count.Equals(1);
		if (flag)
		{
			result = curves;
		}
		else
		{
			double num = 0.08333333333333333 / 16.0;
			bool firstReversed = false;
			for (int i = 0; i < curves.Count; i++)
			{
				bool flag2 = false;
				XYZ xyz = curves[i].GetEndPoint(1);
				for (int j = i + 1; j < curves.Count; j++)
				{
					XYZ endPoint = curves[j].GetEndPoint(0);
					double num2 = endPoint.DistanceTo(xyz);
					bool flag3 = num > num2;
					if (flag3)
					{
						bool flag4 = i + 1 != j;
						if (flag4)
						{
							Curve value = curves[i + 1];
							curves[i + 1] = curves[j];
							curves[j] = value;
						}
						flag2 = true;
						break;
					}
					endPoint = curves[j].GetEndPoint(1);
					num2 = endPoint.DistanceTo(xyz);
					bool flag5 = num > num2;
					if (flag5)
					{
						bool flag6 = i + 1 == j;
						if (flag6)
						{
							curves[i + 1] = curves[j].CreateReversed();
						}
						else
						{
							Curve value2 = curves[i + 1];
							curves[i + 1] = curves[j].CreateReversed();
							curves[j] = value2;
						}
						flag2 = true;
						break;
					}
				}
				// If the first curve connects to nothing at its end, it is reversed once and i--
				// reruns the search from its other end. firstReversed stops this from repeating.
				bool flag7 = i.Equals(0);
				if (flag7)
				{
					bool flag8 = !flag2 && !firstReversed;
					if (flag8)
					{
						curves[i] = curves[i].CreateReversed();
						firstReversed = true;
						i--;
					}
				}
			}
			result = curves;
		}
		return result;
	}

	/// <summary>
	/// Extends the chain at either end with the first remaining curve whose start meets the chain's
	/// end, or whose end meets the chain's start, within a fixed distance. That curve is moved out
	/// of remaining. Returning right after Remove keeps the foreach from going on over a changed
	/// list.
	/// </summary>
	public static bool TryAttachCurve(List<Curve> remaining, List<Curve> chain)
	{
		Curve curve = chain.First<Curve>();
		Curve curve2 = chain.Last<Curve>();
		foreach (Curve curve3 in remaining)
		{
			double num = curve2.GetEndPoint(1).DistanceTo(curve3.GetEndPoint(0));
			bool flag = num < 0.0032808398950131233;
			if (flag)
			{
				chain.Add(curve3);
				remaining.Remove(curve3);
				return true;
			}
			num = curve.GetEndPoint(0).DistanceTo(curve3.GetEndPoint(1));
			bool flag2 = num < 0.0032808398950131233;
			if (flag2)
			{
				chain.Insert(0, curve3);
				remaining.Remove(curve3);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Multiplies by 180/π; ToRadians uses π/180.
	/// </summary>
	public static double ToDegrees(double radians)
	{
		return 57.29577951308232 * radians;
	}

	public static double ToRadians(double degrees)
	{
		return 0.017453292519943295 * degrees;
	}

	/// <summary>
	/// Merges points whose distance, rounded to three decimals, is 0 and keeps one point from each
	/// cluster. Null entries are dropped first, into a new list.
	/// </summary>
	public static List<XYZ> BuildCurveLoops(List<XYZ> points)
	{
		bool flag = points.Count.Equals(0);
		List<XYZ> result;
		if (flag)
		{
			result = new List<XYZ>();
		}
		else
		{
			points = (from x in points
					  where x != null
					  select x).ToList<XYZ>();
			int step = 3;
			int index = 0;
			while (index < points.Count)
			{
				// Points before index have already lost their neighbours, so list[0] is the
				// current point and only the later matches are removed. index does not advance
				// after a removal; the next pass finds a single match and moves on. For example,
				// 0.0004 rounds to 0 and merges, while 0.0006 rounds to 0.001 and stays.
				List<XYZ> list = (from xyz in points
								  where Math.Round(xyz.DistanceTo(points[index]), step) == 0.0
								  select xyz).ToList<XYZ>();
				bool flag2 = list.Count > 1;
				if (flag2)
				{
					for (int j = 1; j < list.Count; j++)
					{
						points.Remove(list[j]);
					}
				}
				else
				{
					index++;
				}
			}
			result = points;
		}
		return result;
	}

	/// <summary>
	/// Unlike the overload above, the current point is excluded by its index in the match list, and
	/// neighbours are removed by strict distance below the tolerance.
	/// </summary>
	public static List<XYZ> RemoveNearbyPoints(List<XYZ> points, double tolerance)
	{
		// With a tolerance of 0 or less no distance is below it, so every point is kept.
		bool flag = !CollectionUtil.mc<XYZ>(points);
		List<XYZ> result;
		if (flag)
		{
			result = new List<XYZ>();
		}
		else
		{
			points = (from x in points
					  where x != null
					  select x).ToList<XYZ>();
			int index = 0;
			while (index < points.Count)
			{
				List<XYZ> list = (from xyz in points
								  where xyz.DistanceTo(points[index]) < tolerance
								  select xyz).ToList<XYZ>();
				bool flag2 = list.Count > 1;
				if (flag2)
				{
					int self = list.IndexOf(points[index]);
					List<XYZ> list2 = list.Where((xyz, n) => n != self).ToList<XYZ>();
					for (int j = 0; j < list2.Count; j++)
					{
						points.Remove(list2[j]);
					}
				}
				else
				{
					index++;
				}
			}
			result = points;
		}
		return result;
	}

	public static List<XYZ> RemoveClosePoints(List<XYZ> points, double tolerance)
	{
		bool flag = !CollectionUtil.mc<XYZ>(points);
		List<XYZ> result;
		if (flag)
		{
			result = new List<XYZ>();
		}
		else
		{
			points = (from x in points
					  where x != null
					  select x).ToList<XYZ>();
			// A single point yields an empty list, not that point.
			bool flag2 = points.Count < 2;
			if (flag2)
			{
				result = new List<XYZ>();
			}
			else
			{
				// Only neighbours in list order are compared. When points i and i+1 are closer
				// than tolerance, point i is dropped and i-- compares the point that moved into
				// slot i with its new successor. For A, B, C with |AB| < tolerance, A goes and B
				// is then checked against C. The last point is never removed.
				for (int i = 0; i < points.Count - 1; i++)
				{
					double num = Math.Round(points[i].DistanceTo(points[i + 1]), 9);
					bool flag3 = num < tolerance;
					if (flag3)
					{
						points.RemoveAt(i);
						i--;
					}
				}
				result = points;
			}
		}
		return result;
	}

	public static List<XYZ> SimplifyPoints(List<XYZ> points, double tolerance)
	{
		points = RevitExtensions.DistinctRoundedList(points, 9);
		points = GeometryHelper2.RemoveNearbyPoints(points, tolerance);
		List<XYZ> result = points;
		return result;
	}

	/// <summary>
	/// Positive on the side the normal points to. The dot product is a true length only when the
	/// normal has unit length.
	/// </summary>
	public static double GetSignedDistance(Plane plane, XYZ point)
	{
		XYZ vector = point - plane.Origin;
		double num = plane.Normal.DotProduct(vector);
		double result = num;
		return result;
	}

	/// <summary>
	/// Example: the point (0,0,5) and the plane z = 0 with normal Z give a distance of 5 and a
	/// projection of (0,0,0).
	/// </summary>
	public static XYZ ProjectOntoPlane(Plane plane, XYZ point)
	{
		double num = GeometryHelper2.GetSignedDistance(plane, point);
		XYZ xyz = point - num * plane.Normal;
		XYZ result = xyz;
		return result;
	}

	/// <summary>
	/// Reversing both the curve order and each curve keeps the loop contiguous while it runs the
	/// other way. If CurveLoop.Create throws, the exception is swallowed and the input loop is
	/// returned unchanged, so a caller cannot tell that the reversal failed.
	/// </summary>
	public static CurveLoop ReverseLoop(CurveLoop loop)
	{
		CurveLoop result = null;
		try
		{
			List<Curve> list = (from c in loop.Reverse<Curve>()
								select c.CreateReversed()).ToList<Curve>();
			result = CurveLoop.Create(list);
		}
		catch
		{
		}
		bool flag = result != null;
		CurveLoop result2;
		if (flag)
		{
			result2 = result;
		}
		else
		{
			result2 = loop;
		}
		return result2;
	}

	public static XYZ GetLoopNormal(CurveLoop loop)
	{
		Plane plane = loop.GetPlane();
		XYZ normal = plane.Normal;
		return normal;
	}
}
