/*
 * Converts Rhino geometry into Revit DB geometry: trimmed brep edges into BRepBuilderEdgeGeometry,
 * lines, arcs and NURBS curves into Revit curves, points into Revit points, and Rhino solids and
 * surfaces into a render mesh. Curve input enters through ToEdgeCurveMany, which dispatches on the
 * runtime type and recurses into the arc and polycurve overloads until each piece reaches a
 * ToEdgeCurve overload. Those overloads scale coordinates by the caller's factor through ToXYZ,
 * which every conversion here shares. Knot lists are padded by repeating their end values, and
 * NURBS splitting and length estimates work in the Rhino curve's own parameter space.
 */
using Autodesk.Revit.DB;

using Rhino.Geometry;
using Rhino.Geometry.Collections;

using System;
using System.Collections.Generic;
using System.Linq;
using Mesh = Rhino.Geometry.Mesh;
using Surface = Rhino.Geometry.Surface;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
	public partial class RhinoToRevitConverter
	{
		/// <summary>
		/// Yields one Revit edge geometry for a line, arc or NURBS edge curve, and nothing for any
		/// other curve type; the factor argument is not used on this path.
		/// </summary>
		internal IEnumerable<BRepBuilderEdgeGeometry> ToBRepBuilderEdgeGeometry(
			BrepEdge edge, double factor)
		{
			// NOTE: this RON is needed because using the actual trim creates nuances that
			//  are not easy to catch
			Rhino.Geometry.Curve edgeCurve = edge.EdgeCurve.Trim(edge.Domain);
			// The edge runs against its proxy curve, so the trimmed copy is reversed to match the
			// edge direction.
			if (edge.ProxyCurveIsReversed)
			{
				edgeCurve.Reverse();
			}

			switch (edgeCurve)
			{
				case LineCurve line:
					yield return BRepBuilderEdgeGeometry.Create(
						ToHost(line));
					yield break;
				case ArcCurve arc:
					yield return BRepBuilderEdgeGeometry.Create(
						ToHost(arc));
					yield break;
				case NurbsCurve nurbs:
					yield return BRepBuilderEdgeGeometry.Create(
						ToHost(nurbs));
					yield break;
			}

		}

		/// <summary>
		/// Copies the line's endpoints with no scaling.
		/// </summary>
		public static Autodesk.Revit.DB.Line ToHost(LineCurve value)
		{
			var line = value.Line;
			var orig = Autodesk.Revit.DB.Line.CreateBound(
				ToXYZ(line.From, factor: 1),
				ToXYZ(line.To, factor: 1));
			return orig;
		}
		/// <summary>
		/// Keeps origin and axes in their Rhino units; AsPlane applies no factor.
		/// </summary>
		public static Autodesk.Revit.DB.Plane AsPlane(Rhino.Geometry.Plane value)
		{
			return Autodesk.Revit.DB.Plane.CreateByOriginAndBasis(
				ToXYZ(value.Origin, factor: 1),
				ToXYZ(value.XAxis, factor: 1),
				ToXYZ(value.YAxis, factor: 1));
		}

		/// <summary>
		/// A full circle has coinciding start and end points, so a three-point arc cannot describe
		/// it. It is built instead from its plane and radius over the whole 0 to 2π range. Any
		/// other arc is passed through its start, end and mid points.
		/// </summary>
		public static Autodesk.Revit.DB.Arc ToHost(ArcCurve value)
		{
			Rhino.Geometry.Arc arc = value.Arc;

			if (value.Arc.IsCircle)
			{
				return Autodesk.Revit.DB.Arc.Create(
					AsPlane(arc.Plane),
					value.Radius,
					0,
					Math.PI * 2);
			}
			else
			{
				return Autodesk.Revit.DB.Arc.Create(
					ToXYZ(arc.StartPoint, factor: 1),
					ToXYZ(arc.EndPoint, factor: 1),
					ToXYZ(arc.MidPoint, factor: 1));
			}
		}

		/// <summary>
		/// Pads the knot list with a repeated first and last value, giving the degree + points + 1
		/// knots Revit expects where Rhino stores degree + points - 1. Example: a degree-3 curve
		/// with four points stores [0,0,0,1,1,1] and becomes [0,0,0,0,1,1,1,1].
		/// </summary>
		public static double[] ToHost(NurbsCurveKnotList list)
		{
			int count = list.Count;

			double[] array = new double[count + 2];
			int i = 0;
			int j = 0;
			while (i < count)
			{
				// Pre-increment of j writes Rhino knot i into slot i + 1, leaving slot 0 free for
				// the copied first knot.
				array[++j] = list[i++];
			}
			array[0] = array[1];
			array[count + 1] = array[count];
			return array;
		}
		/// <summary>
		/// Copies only the Euclidean locations; weights are read separately by the NURBS
		/// conversion.
		/// </summary>
		public static XYZ[] ToHost(NurbsCurvePointList list)
		{
			int count = list.Count;

			XYZ[] array = new XYZ[count];
			for (int i = 0; i < count; i++)
			{
				var point = list[i].Location;
				array[i] = new XYZ(point.X, point.Y, point.Z);
			}
			return array;

		}
		/// <summary>
		/// Converts without scaling. Rational curves pass their control point weights in point
		/// order, and non-rational curves use the overload without weights.
		/// </summary>
		public static Autodesk.Revit.DB.Curve ToHost(NurbsCurve value)
		{
			var degree = value.Degree;
			var knots = ToHost(value.Knots);
			var controlPoints = ToHost(value.Points);

			// QUESTION What about periodic and rational values?
			// ANSWER This is a NURB to NURBS conversion - no object translation
			//	is happening here so we don't care about periodicity at all.

			if (value.IsRational)
			{
				var weights = new List<double>();
				foreach (var cp in value.Points)
				{
					weights.Add(cp.Weight);
				}
				return Autodesk.Revit.DB.NurbSpline.CreateCurve(
					value.Degree,
					knots!, controlPoints!, weights.ToArray());
			}
			else
			{
				return Autodesk.Revit.DB.NurbSpline.CreateCurve(
					value.Degree,
					knots!, controlPoints!);
			}
		}

		/// <summary>
		/// For lines shorter than ShortCurveTolerance, measured in Rhino units before the factor is
		/// applied, the result is a transformed copy whose basis is scaled by that length. Other
		/// lines are returned as built.
		/// </summary>
		internal Autodesk.Revit.DB.Line ToEdgeCurve(Rhino.Geometry.Line line, double factor)
		{
			var length = line.Length;
			var shortEdge = length < GeometryTolerance.Internal.ShortCurveTolerance;

			var edge = Autodesk.Revit.DB.Line.CreateBound(
				ToXYZ(line.From, factor),
				ToXYZ(line.To, factor));
			return shortEdge
				? (Autodesk.Revit.DB.Line)edge.CreateTransformed(
					Autodesk.Revit.DB.Transform.Identity.ScaleBasis(length))
				: edge;
		}

		/// <summary>
		/// Uses the same short-curve rule as the line overload. The arc is rebuilt through its
		/// start, end and mid points, so it keeps its direction.
		/// </summary>
		internal Autodesk.Revit.DB.Arc ToEdgeCurve(Rhino.Geometry.Arc arc, double factor)
		{
			var length = arc.Length;
			var shortEdge = length < GeometryTolerance.Internal.ShortCurveTolerance;

			var edge = Autodesk.Revit.DB.Arc.Create(
				ToXYZ(arc.StartPoint, factor),
				ToXYZ(arc.EndPoint, factor),
				ToXYZ(arc.MidPoint, factor));
			return shortEdge
				? (Autodesk.Revit.DB.Arc)edge.CreateTransformed(
					Autodesk.Revit.DB.Transform.Identity.ScaleBasis(length))
				: edge;
		}

		/// <summary>
		/// Estimates length as the sum of 100 chords at equal parameter steps. This equals the true
		/// length for a straight segment and is never longer than the true length otherwise.
		/// Example: domain [0,10] gives steps of 0.1.
		/// </summary>
		internal double GetCurveLenght(NurbsCurve nurbs)
		{
			int sampleCount = 100;

			// Define variables
			double i, j;
			double length = 0;

			//Get Start and End Parameters
			double start = nurbs.Domain.Min;
			double end = nurbs.Domain.Max;


			// Calculate step between each parameter
			double step = (end - start) / sampleCount;

			// Cycle through the curve parameters
			for (int t = 0; t < sampleCount; t++)
			{
				i = start + (t * step);
				j = start + ((t + 1) * step);

				// Calculate distance between points
				Point3d p1 = nurbs.PointAt(i);
				Point3d p2 = nurbs.PointAt(j);

				double d = p1.DistanceTo(p2);

				length = length + d;
			}

			return length;
		}

		/// <summary>
		/// Returns the accumulated chord length, not a parameter, at the first sample where the
		/// fraction of total length exceeds part. Example: a straight curve of length 10 with part
		/// 0.5 reaches exactly 0.5 after 50 steps, which does not exceed it, so 5.1 is returned. A
		/// part of 1 or more returns the full sum.
		/// </summary>
		internal double NormalizedLengthParameter(NurbsCurve nurbs, double part)
		{
			// Define variables
			double i, j;
			double length = 0;
			int sampleCount = 100;

			//Get Start and End Parameters
			double start = nurbs.Domain.Min;
			double end = nurbs.Domain.Max;

			// Calculate step between each parameter
			double step = (end - start) / sampleCount;
			var totalLength = GetCurveLenght(nurbs);
			// Cycle through the curve parameters
			for (int t = 0; t < sampleCount; t++)
			{
				i = start + (t * step);
				j = start + ((t + 1) * step);

				// Calculate distance between points
				Point3d p1 = nurbs.PointAt(i);
				Point3d p2 = nurbs.PointAt(j);

				double d = p1.DistanceTo(p2);

				length = length + d;
				var lengthPart = length / totalLength;
				if (lengthPart > part)
				{
					break;
				}
			}

			return length;
		}

		/// <summary>
		/// Splits the curve at the middle of its parameter domain and converts both halves. A
		/// domain whose mid value is 0.0001 or less, for example [-1,1], throws instead.
		/// </summary>
		internal List<Autodesk.Revit.DB.Curve> ToEdgeCurveClosed(NurbsCurve curve, double factor)
		{
			List<Autodesk.Revit.DB.Curve> list = new List<Autodesk.Revit.DB.Curve>();

			var length = GetCurveLenght(curve);
			if (curve.Domain.Mid > 0.0001)
			{
				var p1 = curve.Split(curve.Domain.Mid);
				var c1 = ToEdgeCurve(p1[0] as NurbsCurve, factor);
				var c2 = ToEdgeCurve(p1[1] as NurbsCurve, factor);
				list.Add(c1);
				list.Add(c2);
			}
			else throw new Exception("This should not be possible");
			return list;
		}

		internal Autodesk.Revit.DB.Curve ToEdgeCurve(
			NurbsCurve nurbs, double factor)
		{
			var length = GetCurveLenght(nurbs);

			// Test if the length of the curve is smaller than the shortCurveTolerance
			var shortEdge = length < GeometryTolerance.Internal.ShortCurveTolerance;

			var degree = nurbs.Degree;
			// The padded knot array is what lets the degree argument below be derived from counts
			// alone.
			var knots = ToHostNurbsCurve(nurbs.Knots);
			var points = nurbs.Points;
			var pointsCount = points.Count;
			var controlPoints = new List<XYZ>();
			var pointWeights = new List<double>();
			for (int i = 0; i < pointsCount; i++)
			{
				var crvPoint = points[i];
				var p = crvPoint.Location;
				var point = new XYZ(p.X * factor, p.Y * factor, p.Z * factor);
				controlPoints.Add(point);
				if (nurbs.IsRational)
				{
					pointWeights.Add(points[i].Weight);
				}
				else
				{
					pointWeights.Add(1);
				}
			}
			// With padded knots of length degree + points + 1, this difference equals the degree.
			// It is passed to Revit as the degree.
			var toRemove = knots.Length - controlPoints.Count() - 1;
			var crv = nurbs.IsRational ?
							Autodesk.Revit.DB.NurbSpline.CreateCurve(
							toRemove,
							knots!, controlPoints!, pointWeights)
						: Autodesk.Revit.DB.NurbSpline.CreateCurve(
							toRemove,
							knots!, controlPoints!);
			return crv;
		}

		/// <summary>
		/// Returns the smallest gap between consecutive distinct knots, with repeats skipped.
		/// Example: [0,0,1,3,3,4] gives gaps 1, 2 and 1, so the result is 1. Fewer than two
		/// distinct values return positive infinity. The knots are assumed to be ascending.
		/// </summary>
		public double MinDelta(IEnumerable<double> knots)
		{
			var min = double.PositiveInfinity;
			using var enr = knots.GetEnumerator();
			if (enr.MoveNext())
			{
				var k0 = enr.Current;
				while (enr.MoveNext())
				{
					var k1 = enr.Current;
					if (k0 == k1)
					{
						continue;
					}

					var d = k1 - k0;
					if (d < min)
					{
						min = d;
					}

					k0 = k1;
				}
			}
			return min;
		}

		/// <summary>
		/// Returns span boundaries: the start of every span plus the end of the last, so 3 spans
		/// give 4 values. A curve with no spans gives null.
		/// </summary>
		public double[] GetSpanVector(Rhino.Geometry.Curve curve)
		{
			int sectionCount = curve.SpanCount;
			return sectionCount > 0 ? GetSections(curve) : null;

			static double[] GetSections(Rhino.Geometry.Curve curve)
			{
				int sectionCount = curve.SpanCount;

				double[] sections = new double[sectionCount + 1];
				for (int i = 0; i < sectionCount; ++i)
				{
					sections[i] = curve.SpanDomain(i).T0;
				}
				sections[sectionCount] = curve.SpanDomain(sectionCount - 1).T1;

				return sections;
			}
		}

		/// <summary>
		/// Applies the same end-knot padding as the static ToHost, and is the version ToEdgeCurve
		/// uses.
		/// </summary>
		public double[] ToHostNurbsCurve(NurbsCurveKnotList list)
		{
			int count = list.Count;

			var array = new double[count + 2];
			int i = 0;
			int j = 0;
			while (i < count)
			{
				array[++j] = list[i++];
			}
			array[0] = array[1];
			array[count + 1] = array[count];
			return array;
		}
		/// <summary>
		/// Copies the control point locations without weights or scaling.
		/// </summary>
		public XYZ[] ToHostNurbsCurve(NurbsCurvePointList list)
		{
			int count = list.Count;

			XYZ[] array = new XYZ[count];
			for (int i = 0; i < count; i++)
			{
				var point = list[i].Location;
				array[i] = new XYZ(point.X, point.Y, point.Z);
			}
			return array;

		}

		/// <summary>
		/// Each step advances the parameter by thresholdLength / totalLength, not by a length.
		/// Example: domain [0,1] with total length 10 and threshold 0.01 moves 0.001 per step,
		/// giving 1000 straight segments. The last step is clamped to the domain end. A zero total
		/// length makes the step infinite, which yields a single segment.
		/// </summary>
		internal Rhino.Geometry.Curve[] DuplicateSegments(Rhino.Geometry.Curve curve, double thresholdLength = 0.01)
		{
			//	Duplicate the edges into smaller segments
			var segments = new List<Rhino.Geometry.Curve>();
			var totalLength = GetCurveLenght(curve.ToNurbsCurve());

			double start = curve.Domain.Min;
			while (start < curve.Domain.Max)
			{
				var startPoint = curve.PointAt(start);
				var percent = (thresholdLength / totalLength);
				start += percent;

				start = Math.Min(start, curve.Domain.Max);
				var endPoint = curve.PointAt(start);

				var line = new LineCurve(startPoint, endPoint);
				segments.Add(line);
			}
			return segments.ToArray();
		}

		/// <summary>
		/// Short segments are collected first and removed afterwards, because removing from the
		/// list while enumerating it would throw.
		/// </summary>
		internal Rhino.Geometry.Curve[] RemoveShortSegments(Rhino.Geometry.Curve[] segments, double thresholdLength)
		{
			var list = segments.ToList();
			var toRemove = new List<Rhino.Geometry.Curve>();
			foreach (var item in list)
			{
				var length = GetCurveLenght(item.ToNurbsCurve());
				if (length < thresholdLength)
				{
					toRemove.Add(item);
				}
			}
			foreach (var item in toRemove)
			{
				list.Remove(item);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Converts each direct segment of the polycurve. Segments that are not a line, arc or
		/// NURBS curve, including nested polycurves and polylines, throw.
		/// </summary>
		internal IEnumerable<Autodesk.Revit.DB.Curve> ToEdgeCurve(PolyCurve curve, double factor)
		{
			GeometryTolerance tol = GeometryTolerance.Internal;

			int segmentCount = curve.SegmentCount;
			for (int s = 0; s < segmentCount; s++)
			{
				Rhino.Geometry.Curve segment = curve.SegmentCurve(s);

				switch (segment)
				{
					case LineCurve line:
						yield return ToEdgeCurve(line.Line, factor);
						break;
					case ArcCurve arc:
						yield return ToEdgeCurve(arc.Arc, factor);
						break;
					case NurbsCurve nurbs:
						yield return ToEdgeCurve(nurbs, factor);
						break;
					default:
						// Just to be sure that this method is not missing any types being handled from GetSegmentCurves
						throw new NotImplementedException();
				}
			}
		}

		/// <summary>
		/// Dispatches on the runtime curve type. Lines convert directly, arcs go to the ArcCurve
		/// overload, and polycurves go to the PolyCurve overload.
		/// </summary>
		internal IEnumerable<Autodesk.Revit.DB.Curve> ToEdgeCurveMany(
			Rhino.Geometry.Curve curve, double factor)
		{
			switch (curve)
			{
				case LineCurve lineCurve:
					yield return ToEdgeCurve(lineCurve.Line, factor);
					yield break;
				case PolylineCurve polylineCurve:
				{
					foreach (var line in ToEdgeCurveMany(polylineCurve.ToNurbsCurve(), factor))
					{
						yield return line;
					}
					yield break;
				}
				case ArcCurve arcCurve:
				{
					foreach (var arc in ToEdgeCurveMany(arcCurve, factor))
					{
						yield return arc;
					}
					yield break;
				}
				case PolyCurve polyCurve:
				{
					foreach (var segment in ToEdgeCurveMany(polyCurve, factor))
					{
						yield return segment;
					}
					yield break;
				}
				case NurbsCurve nurbsCurve:
				{
					foreach (var nurbs in ToEdgeCurveMany(nurbsCurve, factor))
					{
						yield return nurbs;
					}
					yield break;
				}
			}

			if (curve.HasNurbsForm() != 0)
			{
				var nurbsForm = curve.ToNurbsCurve();
				foreach (var c in ToEdgeCurveMany(nurbsForm, factor))
				{
					yield return c;
				}
			}
			else
			{
				throw new NotSupportedException();
			}
		}

		public bool IsClosed(Rhino.Geometry.Curve curve, double tolerance)
		{
			// Counts a curve as closed when Rhino flags it closed or when its endpoints are
			// strictly closer than tolerance.
			return curve.IsClosed || (curve.PointAtStart.DistanceTo(curve.PointAtEnd) < tolerance);
		}

		/// <summary>
		/// A closed arc is sampled at five parameters, a quarter of the domain apart, and rebuilt
		/// as two three-point half arcs. One arc would have coinciding endpoints. The factor of
		/// 1.01 slightly widens the closure test beyond ShortCurveTolerance.
		/// </summary>
		internal IEnumerable<Autodesk.Revit.DB.Arc> ToEdgeCurveMany(
			ArcCurve curve, double factor)
		{
			var tol = GeometryTolerance.Internal;

			if (IsClosed(curve, tol.ShortCurveTolerance * 1.01))
			{
				var interval = curve.Domain;
				var min = interval.Min;
				var mid = interval.Mid;
				var max = interval.Max;
				var points = new[]
				{
					curve.PointAt(min),
					curve.PointAt(min + ((mid - min) * 0.5)),
					curve.PointAt(mid),
					curve.PointAt(mid + ((max - mid) * 0.5)),
					curve.PointAt(max)
				};

				yield return ToEdgeCurve(new Rhino.Geometry.Arc(
					points[0],
					points[1],
					points[2]
				), factor);
				yield return ToEdgeCurve(new Rhino.Geometry.Arc(
					points[2],
					points[3],
					points[4]
				), factor);
			}
			else
			{
				yield return ToEdgeCurve(curve.Arc, factor);
			}
		}

		/// <summary>
		/// Each segment goes back through the general dispatcher, so nested polycurves are
		/// flattened recursively.
		/// </summary>
		internal IEnumerable<Autodesk.Revit.DB.Curve> ToEdgeCurveMany(
			PolyCurve curve, double factor)
		{
			GeometryTolerance tol = GeometryTolerance.Internal;

			int segmentCount = curve.SegmentCount;

			for (int s = 0; s < segmentCount; s++)
			{
				foreach (var segment in ToEdgeCurveMany(
					 curve.SegmentCurve(s), factor))
				{
					yield return segment;
				}
			}
		}

		/// <summary>
		/// Compares absolutely first; strict is true only when the two knots are exactly equal.
		/// Otherwise it compares relative to the larger magnitude. Example: 1000 and 1000.005 with
		/// tolerance 1e-5 fail the absolute test, but 0.005 ≤ 0.01000005, so they count as equal
		/// and non-strict. The caller must pass successor ≥ value, because a negative delta always
		/// passes.
		/// </summary>
		public bool CurveKnotEqualTo(double value, double successor, double tolerance, out bool strict)
		{
			var delta = successor - value;
			if (delta <= tolerance)
			{
				strict = value == successor;
				return true;
			}
			else
			{
				strict = false;
				return delta <= Math.Max(Math.Abs(value), Math.Abs(successor)) * tolerance;
			}
		}

		/// <returns>Knot multiplicity.</returns>
		public int KnotMultiplicity(
			NurbsCurveKnotList knots, int index,
			double tolerance, out double average, out bool strict)
		{
			// Counts the run of knots from index that match the first knot within tolerance; each
			// knot is compared with the first, not with its neighbour. Example:
			// [0,0,0,0.5,0.500001,1,1,1] at index 3 with tolerance 1e-5 gives multiplicity 2,
			// non-strict, with average 0.5000005.
			int i = index;
			double value = knots[i++];
			average = value;
			strict = true;

			while (i < knots.Count && CurveKnotEqualTo(value, knots[i],
					 tolerance, out var innerStrict))
			{
				strict &= innerStrict;
				average += knots[i];
				++i;
			}

			int num = i - index;
			if (strict)
			{
				// Must reset knot vector if all knots are within tolerance.
				// Otherwise we can leave the knot vector untouched.
				average = knots[index];
			}
			else
			{
				// Multiplicity resulting from interior knot potentially snapping
				// to close-by boundary knot is treated as non-strict.
				average /= num;
			}

			return num;
		}

		/// <summary>
		/// Breaks down a C1 or C2 continuous NurbsCurve into a PolyCurve.
		/// </summary>
		/// <param name="curve">The NURBS curve to try to convert into a polycurve.</param>
		/// <param name="polyCurve">An output that is either null if this method failed,
		/// and otherwise a PolyCurve that is the input curve split into pieces.</param>
		/// <param name="knotTolerance">The knot tolerance to use when checking for
		/// pieces that differ by non-zero tangents.</param>
		/// <returns>The result that carries information on whether the conversion succeeded.</returns>
		public bool TryGetPolyCurveC2(
			NurbsCurve curve, out PolyCurve polyCurve,
			double knotTolerance = 1e-05)
		{
			bool result;

			var degree = curve.Degree;
			NurbsCurveKnotList knots = curve.Knots;
			List<double> values = null;
			bool sensitive = false;

			// Walks the interior knot runs. A run of multiplicity m leaves the curve C^(degree -
			// m) there, so m > degree - 2 marks a break below C2. For degree 1 or 2, every
			// interior knot qualifies. Example: degree 3 with knots [0,0,0,1,1,2,2,2] records a
			// split at 1.
			for (int index = degree; index < knots.Count - degree;)
			{
				int multiplicity = KnotMultiplicity(knots, index,
					knotTolerance, out var average, out var isStrictMultiplicity);

				if (multiplicity > degree - 2)
				{
					values ??= [];
					values.Add(knots[index]);
				}

				if (!isStrictMultiplicity)
				{
					if (!sensitive)
					{
						// The curve is duplicated only once, on the first inexact run, so the
						// caller's curve keeps its knots while insertions change the copy.
						curve = curve.Duplicate() as NurbsCurve;
						knots = curve.Knots;
						sensitive = true;
					}

					knots.KnotMultiplicity(index);

					multiplicity = Math.Min(multiplicity, degree);

					// Adds the knot again at the run's first value, capped at the degree.
					knots.InsertKnot(knots[index], multiplicity);
				}

				index += multiplicity;
			}

			// No qualifying knot means there is nothing to split, so the method reports failure
			// with a null polycurve.
			if (values is null)
			{
				polyCurve = null;
				result = false;
			}
			else
			{
				polyCurve = new PolyCurve();
				foreach (var item in curve.Split(values))
				{
					polyCurve.AppendSegment(item);
				}

				if (curve.IsClosed)
				{
					// Splitting a closed curve is followed by flattening any nesting in the
					// assembled polycurve.
					polyCurve.RemoveNesting();
				}

				result = true;
			}

			return result;
		}

		internal Autodesk.Revit.DB.Point ToPoint(Rhino.Geometry.Point point, double factor)
		{
			return Autodesk.Revit.DB.Point.Create(ToXYZ(point.Location, factor));
		}



		/// <summary>
		/// A factor of exactly 1 skips the multiplication; the resulting coordinates are the same.
		/// </summary>
		internal static XYZ ToXYZ(Point3d point, double factor)
		{
			return factor == 1
				? new XYZ(point.X, point.Y, point.Z)
				: new XYZ(point.X * factor, point.Y * factor, point.Z * factor);
		}

		internal static XYZ ToXYZ(Vector3d value, double factor)
		{
			return factor == 1
				? new XYZ(value.X, value.Y, value.Z)
				: new XYZ(value.X * factor, value.Y * factor, value.Z * factor);
		}

		/// <summary>
		/// Returns a normalized mesh for a mesh, block instance with a brep form, extrusion, SubD,
		/// brep or surface. Any other type, or an invalid result, gives null.
		/// </summary>
		public Mesh GetGeometryMesh(GeometryBase geometry)
		{
			Mesh renderMesh = null;
			switch (geometry)
			{
				case Mesh mesh:
					renderMesh = mesh;
					break;
				case InstanceReferenceGeometry instance:
					{
						if (geometry.HasBrepForm)
						{
							var brep = Brep.TryConvertBrep(geometry);
							var brepMesh = new Mesh();
							// Faces without a mesh of that type return null and are skipped, so
							// the appended mesh can be partial or empty.
							foreach (var face in brep.Faces)
							{
								var m = face.GetMesh(MeshType.Any);
								if (m != null)
								{
									brepMesh.Append(m);
								}
							}

							if (brepMesh.IsValid)
							{
								renderMesh = brepMesh;
							}
						}
					}
					break;
				// This case must stay ahead of Surface, because Rhino's Extrusion derives from
				// Surface and would otherwise be meshed through ToBrep.
				case Rhino.Geometry.Extrusion extrusion:
					var extrusionMesh = extrusion.GetMesh(MeshType.Any);
					if (extrusionMesh != null)
					{
						renderMesh = extrusionMesh;
					}
					break;
				case SubD subD:
					{
						// The SubD passed in is subdivided before its control net becomes the
						// mesh.
						subD.Subdivide(7);

						// convert to mesh
						var mesh = Mesh.CreateFromSubDControlNet(subD);
						if (mesh.IsValid)
							renderMesh = mesh;

						break;
					}
				case Brep brep:
					{
						var brepMesh = new Mesh();
						foreach (var face in brep.Faces)
						{
							var m = face.GetMesh(MeshType.Any);
							if (m != null)
							{
								brepMesh.Append(m);
							}
						}
						if (brepMesh.IsValid)
						{
							renderMesh = brepMesh;
						}
						break;
					}
				case Surface surface:
					{
						var mesh2 = new Mesh();
						var brep2 = surface.ToBrep();
						foreach (var face in brep2.Faces)
						{
							var m = face.GetMesh(MeshType.Any);
							if (m != null)
							{
								mesh2.Append(m);
							}
						}
						if (mesh2.IsValid)
						{
							renderMesh = mesh2;
						}
						break;
					}
			}

			if (renderMesh != null)
			{
				// IMPORTANT: Compute Mesh Normals
				renderMesh.Normals.ComputeNormals();
				// Compact drops unused parts after the normals are computed. The final validity
				// check then rejects meshes such as empty appends.
				renderMesh.Compact();

				// Final Check before proceeding
				if (!renderMesh.IsValid)
				{
					renderMesh = null;
				}
			}

			return renderMesh;
		}

	}
}
