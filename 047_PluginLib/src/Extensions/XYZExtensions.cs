/*
 * Extension helpers for Revit XYZ points and vectors: moving points along vectors, building lines,
 * arcs, planes and axis-aligned Outline boxes, comparing vectors with tolerances, and converting
 * to and from MathNet.Spatial types and plain lists. The box builders gather candidate points and
 * take the per-axis minimum and maximum. The angle and plane helpers first turn Revit vectors into
 * MathNet unit vectors or points and then do the math there.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using MathNet.Spatial;
using MathNet.Spatial.Euclidean;

using PluginLib.Utils;

using Math = System.Math;
using Plane = Autodesk.Revit.DB.Plane;

namespace PluginLib.Extensions
{
	//  ---------------------------  XYZ
	public static class XyzExtensions
	{
		/// <summary>
		/// Returns p1 + lenX * vec; vec is not normalized, so the distance moved is lenX times its
		/// length.
		/// </summary>
		public static XYZ? MoveXyzByVector(this XYZ p1, XYZ vec, double lenX = 1)
		{
			var xyz = new XYZ(p1.X + lenX * vec.X, p1.Y + lenX * vec.Y, p1.Z + lenX * vec.Z);
			return xyz;
		}

		/// <summary>
		/// Null passes through as null in both directions; ToXYZ reads only indices 0 to 2 and
		/// throws on a shorter list.
		/// </summary>
		public static List<double>? ToList(this XYZ p) => p == null ? null : [p.X, p.Y, p.Z];

		public static XYZ? ToXYZ(this List<double> p) => p == null ? null : new XYZ(p[0], p[1], p[2]);


		public static Outline _GetBoxAround(this XYZ pt, double extends)
		{
			// The box spans pt ± extends on each axis: with pt at the origin and extends 2 it runs
			// from (-2,-2,-2) to (2,2,2). A negative extends gives the same box because the
			// coordinates are sorted.
			var pts = new List<XYZ> { pt, pt.AddAx(extends, extends, extends), pt.AddAx(-extends, -extends, -extends) };
			var box = pts.GetOutlineByPoints();
			return box;
		}

		public static Line _ToLine(this IEnumerable<XYZ> pts, XYZ direction)
		{
			// A point 10000 units along direction from the first point serves as a far reference.
			// Sorting by distance to it puts the point furthest along direction first and the one
			// furthest back last, and these become the line's ends. Line.CreateBound throws if the
			// two ends coincide.
			var left = pts.FirstOrDefault().Add(direction * 10000);
			var orderedPts = pts.OrderBy(x => left.DistanceTo(x));
			var l = Line.CreateBound(orderedPts.FirstOrDefault(), orderedPts.LastOrDefault());
			return l;
		}

		public static bool IsAboveDir(this XYZ wallDir)
		{
			// True when any component, rounded to one decimal, is negative; a component such as
			// -0.04 rounds to zero and does not count.
			return Math.Round(wallDir.X, 1) < 0 || Math.Round(wallDir.Y, 1) < 0 || Math.Round(wallDir.Z, 1) < 0;
		}

		public static double SignedAngelTo(this XYZ v1, XYZ v2, XYZ axis)
		{
			// Nearly equal or opposite vectors are settled up front with tolerance 0.0001,
			// returning 0 or pi without the MathNet conversion.
			if (v1.IsAlmostEqualTo(v2, 0.0001))
			{
				return 0;
			}
			else if (v1.IsAlmostEqualTo(v2.Negate(), 0.0001))
			{
				return Math.PI;
			}

			try
			{
				var normal = default(UnitVector3D);
				var v1Nn = v1.ToUnitVector3D();
				var v2Nn = v2.ToUnitVector3D();
				if (axis == null)
				{
					// Without an axis, the rotation normal falls back to the cross product of the
					// two vectors.
					normal = v1.CrossProduct(v2).ToUnitVector3D();
				}
				else
				{
					normal = axis.ToUnitVector3D();
				}

				var ang = v1Nn.SignedAngleTo(v2Nn, normal).Radians;
				return ang;
			}
			catch (Exception e)
			{
				// Any failure is rethrown with both vectors and the inner exception text in the
				// message.
				throw new Exception(string.Format("SignedAngelTo err v1={0} v2={1} e={2}", v1, v2, e));
			}
		}

		public static XYZ ToXYZ(this UnitVector3D v)
		{
			var ss = new XYZ(v.X, v.Y, v.Z);
			return ss;
		}

		public static XYZ AddAx(this XYZ p, double x = 0, double y = 0, double z = 0)
		{
			var r = p.Add(new XYZ(x, y, z));
			return r;
		}

		public static Line? CreateLineFromPoint(this XYZ p1, XYZ dir, double lenth = 3, bool doubleDir = false)
		{
			// With doubleDir the line runs from p1 - lenth*dir to p1 + lenth*dir, centred on p1;
			// otherwise it starts at p1. For a unit dir and lenth 3 that gives lengths of 6 and 3.
			if (doubleDir)
			{
				var to = p1._MoveXyzByVector(dir, lenth);
				var from = p1._MoveXyzByVector(dir, -lenth);
				var l = Line.CreateBound(from, to);
				return l;
			}
			else
			{
				var to = p1._MoveXyzByVector(dir, lenth);
				var l = Line.CreateBound(p1, to);
				return l;
			}
		}

		public static MathNet.Spatial.Euclidean.Plane CreatePlane(this XYZ pt, XYZ normal)
		{
			var planePoint = pt.ToPoint3D();
			var planeNnVector = normal.ToUnitVector3D();

			var plane = new MathNet.Spatial.Euclidean.Plane(planePoint, planeNnVector);
			return plane;
		}

		public static Autodesk.Revit.DB.Plane CreateRevitPlane(this XYZ pt, XYZ normal)
		{
			var planePoint = pt.ToPoint3D();
			var planeNnVector = normal.ToUnitVector3D();
			var plane = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(normal, pt);
			return plane;
		}

		public static XYZ ProjectOnPlane(this XYZ xyz, Autodesk.Revit.DB.Plane pl)
		{
			// Plane.Project yields the point's UV coordinates on the plane, and ToFootPlanePoint
			// turns that UV into the returned XYZ.
			pl.Project(xyz, out var uv, out var _);
			var fPnt = pl.ToFootPlanePoint(uv);
			return fPnt;
		}

		public static XYZ DirectionTo(this XYZ p1, XYZ p2)
		{
			var dir = (p1 - p2).Normalize();
			return dir;
		}

		public static bool EqualsXyz(this XYZ p1, XYZ p2, double toler = 0.01)
		{
			// Each axis must differ by strictly less than toler, so points exactly 0.01 apart on
			// one axis are not equal at the default.
			if (Math.Abs(p1.X - p2.X) < toler)
			{
				if (Math.Abs(p1.Y - p2.Y) < toler)
				{
					if (Math.Abs(p1.Z - p2.Z) < toler)
					{
						return true;
					}
				}
			}

			return false;
		}

		public static Outline GetOutlineByPoints(this IEnumerable<XYZ> pts) => GetOutlineByPoints([.. pts]);

		public static Outline CreateBBInPt(this XYZ p, double size)
		{
			// Cube centred on p with half-size size on each axis, so every edge is 2 * size long.
			return new Outline(p.Add(new XYZ(-size, -size, -size)), p.Add(new XYZ(size, size, size)));
		}

		//выделить по минмакс точкам, прямоугольник, который содержит все
		public static Outline GetOutlineByPoints(params XYZ[] pts)
		{
			var ss = pts.ToList();
			// Sorting each coordinate puts the per-axis minimum first and the maximum last: for
			// (1,5,0) and (3,2,4) the box runs from (1,2,0) to (3,5,4). An empty input throws from
			// First().
			var x = ss.Select(a => a.X).OrderBy(a => a).ToList();
			var y = ss.Select(a => a.Y).OrderBy(a => a).ToList();
			var z = ss.Select(a => a.Z).OrderBy(a => a).ToList();
			var t = new Outline(new XYZ(x.First(), y.First(), z.First()), new XYZ(x.Last(), y.Last(), z.Last()));
			return t;
		}

		public static Outline OutlinInPoint(this XYZ pt)
		{
			var t1 = new XYZ(1, 1, 1).Normalize();
			// Moving ±1 along the unit diagonal shifts each axis by 1/√3 ≈ 0.577, so the box is
			// about 1.155 wide on every axis.
			var aroundPts = new List<XYZ> { pt._MoveXyzByVector(t1, 1), pt._MoveXyzByVector(t1.Negate(), 1) };
			var x = aroundPts.Select(a => a.X).OrderBy(a => a).ToList();
			var y = aroundPts.Select(a => a.Y).OrderBy(a => a).ToList();
			var z = aroundPts.Select(a => a.Z).OrderBy(a => a).ToList();

			var outline = new Outline(new XYZ(x.First(), y.First(), z.First()), new XYZ(x.Last(), y.Last(), z.Last()));
			return outline;
		}

		public static bool IsParallel(this XYZ p1, XYZ p2, double toler = 0.01)
		{
			// Takes the ratio p1/p2 per component. A zero p2 component gives 1 if p1's matching
			// component is also zero, and 999999999 otherwise.
			var x = Math.Abs((p2.X.AlmostEqual(0, 0.000001) ? p1.X.AlmostEqual(0, 0.000001) ? 1 : 999999999 : p1.X / p2.X));

			var y = Math.Abs((p2.Y.AlmostEqual(0, 0.000001) ? p1.Y.AlmostEqual(0, 0.000001) ? 1 : 999999999 : p1.Y / p2.Y));

			var z = Math.Abs((p2.Z.AlmostEqual(0, 0.000001) ? p1.Z.AlmostEqual(0, 0.000001) ? 1 : 999999999 : p1.Z / p2.Z));

			// All three ratios must agree within toler, and |p1·p2| must reach (1 - toler) times
			// the product of the lengths. For (1,2,0) and (-1,-2,0) every ratio is 1 and |dot| = 5
			// ≥ 4.95, so the result is true.
			if (x.AlmostEqual(y, toler) && x.AlmostEqual(z, toler)
				&& Math.Abs(p1.DotProduct(p2)) >= (1 - toler) * p1.GetLength() * p2.GetLength())
				return true;

			return false;
		}

		public static bool AlmostEqual(this double a, double b, double maximumAbsoluteError)
		{
			return a.AlmostEqualNorm(b, a - b, maximumAbsoluteError);
		}

		public static bool AlmostEqualNorm(this double a, double b, double diff, double maximumAbsoluteError)
		{
			// Infinite values match only an identical infinity and NaN never matches; otherwise
			// diff must be strictly below the error bound.
			if (double.IsInfinity(a) || double.IsInfinity(b))
				return a == b;
			// handle NaN's as maximum error exceeded
			if (double.IsNaN(a) || double.IsNaN(b))
				return false;

			return Math.Abs(diff) < maximumAbsoluteError;
		}

		public static XYZ Midpoint(this XYZ p, XYZ q)
		{
			var xyz = p + 0.5 * (q - p);
			return xyz;
		}

		/// <summary>
		/// Same arithmetic as MoveXyzByVector with a non-nullable return; the line helpers here
		/// call this one.
		/// </summary>
		public static XYZ _MoveXyzByVector(this XYZ p1, XYZ vec, double lenX = 1)
		{
			var xyz = new XYZ(p1.X + lenX * vec.X, p1.Y + lenX * vec.Y, p1.Z + lenX * vec.Z);
			return xyz;
		}

		public static XYZ Round(this XYZ p, int round = 10)
		{
			return new XYZ(Math.Round(p.X, round), Math.Round(p.Y, round), Math.Round(p.Z, round));
		}

		public static XYZ To2D(this XYZ xyz)
		{
			return new XYZ(xyz.X, xyz.Y, 0);
		}

		public static Point3D ToPoint3D(this XYZ p, bool abs = false, int round = 15)
		{
			// With abs, the absolute value is taken after rounding each coordinate; round defaults
			// to 15, the largest digit count Math.Round accepts.
			if (abs)
			{
				return new Point3D(Math.Abs(Math.Round(p.X, round)), Math.Abs(Math.Round(p.Y, round)), Math.Abs(Math.Round(p.Z, round)));
			}
			else
			{
				return new Point3D(Math.Round(p.X, round), Math.Round(p.Y, round), Math.Round(p.Z, round));
			}
		}

		public static UnitVector3D ToUnitVector3D(this XYZ p, bool abs = false, int round = 15)
		{
			// The infinite tolerance lets UnitVector3D.Create normalize a vector of any length
			// instead of rejecting it for not being unit length.
			return abs
				? UnitVector3D.Create(Math.Abs(Math.Round(p.X, round)), Math.Abs(Math.Round(p.Y, round)), Math.Abs(Math.Round(p.Z, round)), double.PositiveInfinity)
				: UnitVector3D.Create(Math.Round(p.X, round), Math.Round(p.Y, round), Math.Round(p.Z, round), double.PositiveInfinity);
		}

		/// <summary>
		/// With round above zero, each component goes through ConvertUnits.RoundTo; zero or a
		/// negative value keeps the raw coordinates.
		/// </summary>
		public static List<double> ToVector(this XYZ p, int round = 0) => round > 0 ? [ConvertUnits.RoundTo(p.X, round), ConvertUnits.RoundTo(p.Y, round), ConvertUnits.RoundTo(p.Z, round)] : [p.X, p.Y, p.Z];

		public static List<double> ToVector(this UV p) => [p.U, p.V];

		public static XYZ UpTo(this XYZ p, double z) => new XYZ(p.X, p.Y, z);

		public static XYZ GetSlope(XYZ planeNormale)
		{
			try
			{
				// A 1000-long line from the origin along the normal goes to GetProjectCurve on the
				// horizontal plane. Its end point then goes to GetProjectPoint on the plane with
				// the given normal, and the direction from the origin to that point is returned.
				var plane1 = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
				var plane2 = Plane.CreateByNormalAndOrigin(planeNormale, XYZ.Zero);

				var vectorLine = XyzExtensions.CreateLineFromPoint(XYZ.Zero, planeNormale, 1000);
				var projectLine = plane1.GetProjectCurve(vectorLine);
				var projectPoint = plane2.GetProjectPoint(projectLine.GetEndPoint(1));
				var line = Line.CreateBound(XYZ.Zero, projectPoint);
				var result = line.Direction();
				return result;
			}

			catch (Exception e)
			{
				// Any exception, for instance from a line too short for Line.CreateBound, yields
				// XYZ.Zero.
				return XYZ.Zero;
			}
		}

		public static Arc CreateArc(this XYZ pt, double rad, XYZ normal = null)
		{
			// Defaults to a horizontal arc; the angles 0 to 2π sweep a whole turn around pt at
			// radius rad.
			normal ??= XYZ.BasisZ;
			var plane = Plane.CreateByNormalAndOrigin(normal, pt);

			var ss = Arc.Create(plane, rad, 0, 6.283185307179586);
			return ss;
		}
	}
}
