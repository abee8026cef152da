/*
 * Wraps a Revit curve loop as its own CurveLoop and splits it into per-curve spans with running
 * lengths, distinct end points with their curve parameters, and one fitted curve. The constructor
 * fills these fields once. PointAtLength finds a point through the spans' length ranges, while
 * PointAt and ParameterAt read the parallel Points and Parameters lists. ProjectOntoLoop finds the
 * nearest span and, when asked, records that span's curve in StartCurve. FrameAt reads StartCurve,
 * so it relies on that call happening first.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class ProfileLoop : Autodesk.Revit.DB.CurveLoop
{
	public Autodesk.Revit.DB.CurveLoop SourceLoop;

	/// <summary>
	/// Set only by ProjectOntoLoop when keepCurve is true; FrameAt takes derivatives on this curve.
	/// </summary>
	public Autodesk.Revit.DB.Curve StartCurve;

	public Autodesk.Revit.DB.Curve FittedCurve;

	public System.String Label = string.Empty;

	public System.Boolean IsValid = false;

	public System.Double TotalLength = 0.0;

	public System.Collections.Generic.IList<CurveProfile> Spans = new System.Collections.Generic.List<CurveProfile>();

	public System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> Points = new System.Collections.Generic.List<Autodesk.Revit.DB.XYZ>();

	/// <summary>
	/// Parallel to Points: entry i is the parameter of Points[i] on the span curve nearest to it,
	/// not a parameter along the whole loop.
	/// </summary>
	public System.Collections.Generic.IList<System.Double> Parameters = new System.Collections.Generic.List<double>();

	public ProfileLoop(Autodesk.Revit.DB.CurveLoop loop)
	{
		// An empty loop only sets Label and IsValid, so every other field keeps its default and
		// FittedCurve stays null.
		if (loop.Count().Equals(0))
		{
			Label = Strings.ki(1198405844);
			IsValid = false;
			return;
		}
		IsValid = true;
		SourceLoop = loop;
		TotalLength = loop.GetExactLength();
		foreach (Autodesk.Revit.DB.Curve item in loop)
		{
			base.Append(item);
		}
		// The value OffsetByLength returns for one span is passed into the next, which chains the
		// spans in loop order starting from zero.
		double num = 0.0;
		foreach (Autodesk.Revit.DB.Curve item2 in loop)
		{
			CurveProfile span = new CurveProfile(item2);
			num = span.OffsetByLength(num);
			Spans.Add(span);
		}
		// Both ends of every curve are gathered, so in a closed loop each corner appears twice
		// before CurveUtils.ParseDistinctPoints runs.
		foreach (Autodesk.Revit.DB.Curve item3 in loop)
		{
			Points.Add(item3.GetEndPoint(0));
			Points.Add(item3.GetEndPoint(1));
		}
		Points = CurveUtils.ParseDistinctPoints(Points);
		Parameters = Points.Select((Autodesk.Revit.DB.XYZ x) => ParameterOf(x)).ToList();
		// A single span becomes the fitted curve through FlattenToGround.
		if (Spans.Count.Equals(1))
		{
			FittedCurve = GeometryExtensions.FlattenToGround(Spans.First().BaseCurve);
			return;
		}
		if (Spans.All((CurveProfile x) => x.BaseCurve is Autodesk.Revit.DB.Line))
		{
			List<Autodesk.Revit.DB.Line> list = Spans.Select((CurveProfile x) => x.BaseCurve.Clone() as Autodesk.Revit.DB.Line).ToList();
			// Lines are joined into one straight line only when each line's end meets the next
			// line's start and all lines run in the same direction.
			if (Enumerable.Range(0, list.Count - 1).All((int i) => list[i].GetEndPoint(1).IsAlmostEqualTo(list[i + 1].GetEndPoint(0)) && list[i].Direction.IsAlmostEqualTo(list[i + 1].Direction)))
			{
				// For example, lines (0,0,0)-(1,0,0) and (1,0,0)-(3,0,0) give one line
				// (0,0,0)-(3,0,0); unlike the single-span case, this line is not flattened.
				FittedCurve = Autodesk.Revit.DB.Line.CreateBound(list.First().GetEndPoint(0), list.Last().GetEndPoint(1));
				return;
			}
		}
		// Any exception in the sampling or spline creation is swallowed, which leaves FittedCurve
		// null.
		try
		{
			List<Autodesk.Revit.DB.XYZ> list2 = new List<Autodesk.Revit.DB.XYZ>();
			foreach (CurveProfile item4 in Spans)
			{
				// Sample fractions are the union of 1,000 and 10,000 evenly spaced values in 0..1
				// plus the mirrored 10,000, with exact duplicates removed. Scaling them to
				// 0..TotalLength and back maps them onto each span's first-to-last parameter
				// range.
				List<double> list3 = (from x in Enumerable.Range(0, 1000).Select((int x) => Remap(x, 0.0, 999.0, 0.0, 1.0))
					select x).ToList();
				List<double> list4 = (from x in Enumerable.Range(0, 10000).Select((int x) => Remap(x, 0.0, 9999.0, 0.0, 1.0))
					orderby x
					select x).ToList();
				list3.AddRange(list4);
				list3.AddRange(list4.Select((double x) => Remap(x, 0.0, 1.0, 1.0, 0.0)).Reverse());
				list3 = list3.Select((double x) => Remap(x, 0.0, 1.0, 0.0, TotalLength)).Distinct().OrderBy((double x) => x)
					.ToList();
				list2.AddRange(list3.Select((double x) => item4.BaseCurve.Evaluate(Remap(x, 0.0, TotalLength, item4.Parameters.First(), item4.Parameters.Last()), false)).ToList());
			}
			// Samples from all spans are joined in span order and passed through
			// CurveUtils.MergeNearPoints with tolerance 0.0001 before an open Hermite spline is
			// built.
			list2 = CurveUtils.MergeNearPoints(list2, 0.0001);
			FittedCurve = Autodesk.Revit.DB.HermiteSpline.Create(list2, false);
		}
		catch (System.Exception)
		{
		}
	}

	public Autodesk.Revit.DB.XYZ PointAtLength(double length, System.Boolean normalized)
	{
		double num = length;
		Autodesk.Revit.DB.XYZ value = null;
		if (normalized)
		{
			// With normalized true, the input is a fraction of TotalLength: 0.25 of a loop of
			// length 40 becomes 10.
			num = Remap(num, 0.0, 1.0, 0.0, TotalLength);
		}
		// The first span whose SortedLengths range contains the length is used; if no span
		// contains it, null is returned.
		CurveProfile span = Spans.Where((CurveProfile x) => x.SortedLengths.First() <= num && x.SortedLengths.Last() >= num).FirstOrDefault();
		if (span == null)
		{
			return value;
		}
		// Length is turned into a parameter linearly. A span of length 10 over parameters 0..2
		// gives 5 per unit, so length 7.5 on a span that starts at 5 gives t = 0 + 2.5/5 = 0.5.
		double num2 = span.Parameters.Last() - span.Parameters.First();
		double num3 = span.BaseCurve.ApproximateLength / num2;
		double num4 = (num - span.SortedLengths.First()) / num3;
		double t = span.Parameters.First() + num4;
		return span.BaseCurve.Evaluate(t, false);
	}

	private double Remap(double value, double fromStart, double fromEnd, double toStart, double toEnd)
	{
		// A linear map: Remap(5, 0, 10, 0, 1) = 0.5, and values outside the source range
		// extrapolate.
		return (value - fromStart) / (fromEnd - fromStart) * (toEnd - toStart) + toStart;
	}

	public Autodesk.Revit.DB.IntersectionResult ProjectOntoLoop(Autodesk.Revit.DB.XYZ point, System.Boolean keepCurve)
	{
		List<(Autodesk.Revit.DB.IntersectionResult, Autodesk.Revit.DB.Curve)> list = new List<(Autodesk.Revit.DB.IntersectionResult, Autodesk.Revit.DB.Curve)>();
		foreach (CurveProfile item in Spans)
		{
			// A span whose curve returns null for the projection is skipped.
			Autodesk.Revit.DB.IntersectionResult intersectionResult = item.BaseCurve.Project(point);
			if (intersectionResult != null)
			{
				list.Add((intersectionResult, item.BaseCurve));
			}
		}
		(Autodesk.Revit.DB.IntersectionResult, Autodesk.Revit.DB.Curve) tuple = list.OrderBy<(Autodesk.Revit.DB.IntersectionResult, Autodesk.Revit.DB.Curve), double>(((Autodesk.Revit.DB.IntersectionResult, Autodesk.Revit.DB.Curve) x) => x.Item1.Distance).FirstOrDefault();
		// The nearest span is chosen by projection distance. With no candidates the tuple is
		// default, so null is returned and, when keepCurve is true, StartCurve is set to null.
		if (keepCurve)
		{
			StartCurve = tuple.Item2;
		}
		return tuple.Item1;
	}

	public Autodesk.Revit.DB.XYZ PointAt(System.Int32 index)
	{
		return Points[index];
	}

	public System.Double ParameterAt(System.Int32 index)
	{
		return Parameters[index];
	}

	public Autodesk.Revit.DB.Transform FrameAt(Autodesk.Revit.DB.XYZ point)
	{
		Autodesk.Revit.DB.IntersectionResult intersectionResult = ProjectOntoLoop(point, true);
		// The parameter from ProjectOntoLoop belongs to StartCurve, which that call has just set,
		// so the derivatives are taken at the projected point.
		Autodesk.Revit.DB.Transform transform = StartCurve.ComputeDerivatives(intersectionResult.Parameter, false);
		// The basis vectors are scaled to unit length; the origin stays the evaluated point.
		transform.BasisX = transform.BasisX.Normalize();
		transform.BasisY = transform.BasisY.Normalize();
		transform.BasisZ = transform.BasisZ.Normalize();
		return transform;
	}

	private double ParameterOf(Autodesk.Revit.DB.XYZ point)
	{
		return ProjectOntoLoop(point, false).Parameter;
	}
}
