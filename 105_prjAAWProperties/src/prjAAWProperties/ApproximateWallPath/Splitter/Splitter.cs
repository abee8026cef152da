/*
 * Cuts a chain of Revit curves into straight chords whose lengths alternate between two targets,
 * by searching each curve's normalized parameter for a point at the wanted distance from the
 * previous chord's end. SplitCurves sets the lengths and mode. split walks the curves and calls
 * findLineOflength for each chord. CHangeHordeLength flips the shared IsFirst, _firstHorde and
 * _footStep state after each full-length chord. When every second chord is to be dropped,
 * fixSizeUnEqualLine records their indices during the walk and fixArraySize removes them
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using PluginLib.Extensions;
using PluginLib.Utils;
namespace prjAAWProperties.ApproximateWallPath.Splitter;

public partial class Splitter
{
	/// <summary>
	/// Indices in the output list of chords made in the second-length phase; filled during split
	/// and removed by fixArraySize.
	/// </summary>
	private readonly List<int> _fixedEqualSizeLineNumbers = new List<int>();

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isFirst = true;

	private readonly Curve _curve;

	private readonly List<Curve> _curves;

	private readonly double _minLength;

	private bool _deleteEachSecond;

	private double _difference;

	/// <summary>
	/// True while a negative second length is in force, which makes findLineOflength step the
	/// parameter backwards.
	/// </summary>
	private bool _footStep;

	/// <summary>
	/// Target length of the chord being sought; alternates between _restlHorde and the absolute
	/// value of _LastSecondHorde.
	/// </summary>
	private double _firstHorde;

	private double _restlHorde;

	private double _LastSecondHorde;

	public bool IsFirst
	{
		get
		{
			return isFirst;
		}
		set
		{
			isFirst = value;
		}
	}

	public Splitter(Curve curve, double minLenght)
	{
		_curve = curve;
		_curves = new List<Curve> { curve };
		_minLength = minLenght;
	}

	public Splitter(IEnumerable<Curve> curves, double minLenght)
	{
		_curves = joinCurveLoop(curves);
		_minLength = minLenght;
	}

	/// <summary>
	/// Orders the curves into a chain: starts from the first one and repeatedly appends a remaining
	/// curve that passes AlmostEx against the last appended curve. Only 50 passes are made, so
	/// curves that never match are left out. An empty input returns an empty list.
	/// </summary>
	private List<Curve> joinCurveLoop(IEnumerable<Curve> e)
	{
		List<Curve> curves = new List<Curve>(e);
		List<Curve> list = new List<Curve>();
		Curve curve = curves.FirstOrDefault((Curve x) => !list.Any((Curve p) => p.AlmostEx(x)));
		if (curve == null)
		{
			return e.ToList();
		}
		list.Add(curve);
		curves.Remove(curve);
		int num = 0;
		while (curves.Count > 0 && num < 50)
		{
			Curve curve2 = curves.FirstOrDefault((Curve x) => list.Last().AlmostEx(x));
			if (curve2 != null)
			{
				list.Add(curve2);
				curves.Remove(curve2);
			}
			num++;
		}
		return list;
	}

	private List<Line> fixArraySize(List<Line> list)
	{
		// Descending order keeps the remaining indices valid after each RemoveAt; indices past the
		// end are skipped.
		foreach (int item in _fixedEqualSizeLineNumbers.OrderByDescending((int x) => x))
		{
			if (list.Count > item)
			{
				list.RemoveAt(item);
			}
		}
		return list;
	}

	private List<Line> split()
	{
		List<Line> list = new List<Line>();
		// The chord search always begins with the first length.
		_firstHorde = _restlHorde;
		bool flag = false;
		int num = 0;
		for (int num2 = 0; num2 < _curves.Count; num2++)
		{
			Curve curve = _curves[num2];
			if (!curve.IsBound)
			{
				curve.MakeBound(0.0, 2.0 * Math.PI);
			}
			double num3 = ((!IsFirst) ? _restlHorde : _LastSecondHorde);
			XYZ xYZ = curve.GetEndPoint(0);
			XYZ endPoint = curve.GetEndPoint(1);
			// The initial parameter step is one over the number of whole chords that fit. For
			// example, length 10 and chord 3 give floor(3.33) = 3 and a step of 1/3. Fewer than
			// two chords fall back to a step of 1/4.
			double num4 = Math.Floor(curve.ApproximateLength / _firstHorde);
			double num5 = Math.Abs(Math.Floor(curve.ApproximateLength / num3));
			double num6 = 1.0 / ((num4 < 2.0) ? 4.0 : num4);
			double num7 = 1.0 / ((num5 < 2.0) ? 4.0 : num5);
			// After stepping back to a previous curve, the search starts near its end (0.99)
			// instead of its start.
			double t = (flag ? 0.99 : 0.001);
			flag = false;
			// A trailing chord that missed the target length is discarded, and this curve
			// continues from the end of the chord before it.
			if (list.Count > 1 && !((Curve)list.Last()).ApproximateLength.AlmostEqual(_firstHorde, 1E-05))
			{
				list.Pop();
				xYZ = ((Curve)list.Last()).GetEndPoint(1);
			}
			try
			{
				Line line = findLineOflength(xYZ, ref t, IsFirst ? num6 : num7, curve);
				Log.Debug(t, string.Empty);
				list.Add(line);
				fixSizeUnEqualLine(list);
				CHangeHordeLength();
				// num is shared across all curves, capping the total number of chord searches at
				// 5000.
				while (num++ < 5000)
				{
					XYZ endPoint2 = ((Curve)list.Last()).GetEndPoint(1);
					double num8 = endPoint2.DistanceTo(endPoint);
					// Within 0.002 of the curve's end the curve is finished, except during a
					// backwards step when more curves follow.
					if (num8 < 0.002 && (!_footStep || num2 == _curves.Count - 1))
					{
						break;
					}
					line = findLineOflength(endPoint2, ref t, IsFirst ? num6 : num7, curve);
					// A negative t means the search ran off the curve's start: num2 -= 2 plus the
					// loop increment revisits the previous curve.
					if (t < 0.0)
					{
						list.Add(line);
						num2 -= 2;
						flag = true;
						break;
					}
					if (t == 1.0)
					{
						list.Add(line);
						break;
					}
					list.Add(line);
					fixSizeUnEqualLine(list);
					// Only a chord of full length switches to the other target length.
					if (((Curve)line).ApproximateLength.AlmostEqual(_firstHorde, 0.002))
					{
						CHangeHordeLength();
					}
				}
			}
			catch (Exception ex3)
			{
				Log.LogError(ex3, $"\nCurve Pointcount {list.Count}, correct {t}");
			}
		}
		// A final chord shorter than _minLength is merged with the one before it into a single
		// line.
		if (list.Count > 1 && ((Curve)list.Last()).ApproximateLength < _minLength)
		{
			Line line2 = list.Pop();
			Line item = list.Pop();
			list.Add(Line.CreateBound(item.GetEndPoint(0), line2.GetEndPoint(1)));
		}
		if (_difference > 0.0)
		{
			list = (from z in list
				select CreateLineWithHeight(z, _difference)).ToList();
		}
		return list;
	}

	private void fixSizeUnEqualLine(List<Line> list)
	{
		// Only chords made while IsFirst is false, the second length, are marked for removal;
		// duplicates are not added twice.
		if (_deleteEachSecond && !IsFirst && !_fixedEqualSizeLineNumbers.Contains(list.Count - 1))
		{
			_fixedEqualSizeLineNumbers.Add(list.Count - 1);
		}
	}

	private int calculateSplitPointsInHordelength(Curve line, XYZ curveEndpoint)
	{
		// Returns the index of the tessellation point whose index is closest to its distance from
		// curveEndpoint; an empty tessellation yields 0.
		IOrderedEnumerable<(XYZ, int)> source = from x in line.Tessellate().Select((XYZ x, int d) => (x, d))
			orderby Math.Abs(x.d - x.x.DistanceTo(curveEndpoint))
			select x;
		(XYZ, int) tuple = source.FirstOrDefault();
		int item = tuple.Item2;
		return item;
	}

	private void CHangeHordeLength()
	{
		if (IsFirst)
		{
			IsFirst = false;
			_firstHorde = Math.Abs(_LastSecondHorde);
			// A negative second length switches on the backwards step, while its magnitude becomes
			// the target.
			if (_LastSecondHorde < 0.0)
			{
				_footStep = true;
			}
		}
		else
		{
			_firstHorde = Math.Abs(_restlHorde);
			IsFirst = true;
			_footStep = false;
		}
	}

	private Line findLineOflength(XYZ start, ref double t, double per, Curve curve)
	{
		// Advances t by the step (backwards in foot-step mode), clamps it to [0,1] and measures
		// the chord from start to that normalized point.
		if (_footStep)
		{
			per *= -1.0;
		}
		t += per;
		if (t > 1.0)
		{
			t = 1.0;
		}
		if (t < 0.0)
		{
			t = 0.0;
		}
		Line line2 = Line.CreateBound(start, curve.Evaluate(t, true));
		int num = 0;
		bool notEqual = !((Curve)line2).ApproximateLength.AlmostEqual(_firstHorde, 1E-06);
		// Refines t: an overshoot divides the step by 1.7 and steps back, and an undershoot steps
		// forward by the same amount. This runs for at most 100 passes or until the length matches
		// within 1e-8. t is passed by ref, so the caller continues from the found parameter.
		while (notEqual && num < 100)
		{
			num++;
			if (((Curve)line2).ApproximateLength > _firstHorde)
			{
				per /= 1.7;
				t -= per;
				if (t < 0.0)
				{
					t = 0.0;
				}
			}
			else
			{
				t += per;
				if (t > 1.0)
				{
					t = 1.0;
				}
			}
			// When t leaves [0,1], a chord to that end of the curve is returned if even it is
			// shorter than the target.
			if (t < 0.0)
			{
				line2 = Line.CreateBound(start, curve.Evaluate(0.0, true));
				if (((Curve)line2).ApproximateLength < _firstHorde)
				{
					return line2;
				}
				t = 0.0;
			}
			if (t > 1.0)
			{
				if (!_footStep)
				{
					line2 = Line.CreateBound(start, curve.Evaluate(1.0, true));
					if (((Curve)line2).ApproximateLength < _firstHorde)
					{
						return line2;
					}
				}
				t = 1.0;
			}
			line2 = Line.CreateBound(start, curve.Evaluate(t, true));
			notEqual = !((Curve)line2).ApproximateLength.AlmostEqual(_firstHorde, 1E-08);
		}
		return line2;
	}

	private bool AddLastPointIfLongEnough(List<Line> list, HermiteSpline arc)
	{
		XYZ start = ((Curve)list.Last()).GetEndPoint(1);
		Line line = Line.CreateBound(start, arc.GetEndPoint(1));
		// Closes the list with a chord to the spline end when that chord is at least the rest
		// length; the method always returns true.
		if (_restlHorde <= ((Curve)line).ApproximateLength)
		{
			list.Add(line);
		}
		else
		{
			double num = 0.0;
			int num2 = 0;
			bool flag;
			do
			{
				flag = num.AlmostEqual(_restlHorde, 1E-05) && num2 < 100;
			}
			while (flag);
		}
		return true;
	}

	/// <summary>
	/// Splits an arc by fixed parameter fractions instead of searching. Each chord length is
	/// converted to the arc length it subtends and then to a fraction of the whole arc. The two
	/// fractions alternate, starting after AvailableLength, which is used as the starting
	/// normalized parameter.
	/// </summary>
	private List<Line> devideArcIntoLines(Arc arc, double AvailableLength)
	{
		List<Line> list = new List<Line>();
		double num = calculationOffSetToCutHerd(arc, _firstHorde);
		double x = ((_firstHorde == _restlHorde) ? _LastSecondHorde : _restlHorde);
		double num2 = calculationOffSetToCutHerd(arc, x);
		// If the first chord's arc covers the whole arc, one chord joins the arc's ends.
		if (num >= ((Curve)arc).ApproximateLength)
		{
			list.Add(Line.CreateBound(((Curve)arc).GetEndPoint(0), ((Curve)arc).GetEndPoint(1)));
			return list;
		}
		double num3 = num / ((Curve)arc).ApproximateLength;
		double num4 = num2 / ((Curve)arc).ApproximateLength;
		double num5 = num3 + AvailableLength;
		if (num5 >= 1.0)
		{
			list.Add(Line.CreateBound(((Curve)arc).Evaluate(AvailableLength, true), ((Curve)arc).Evaluate(1.0, true)));
			CHangeHordeLength();
			return list;
		}
		XYZ endPoint = ((Curve)arc).GetEndPoint(0);
		double num6 = num3 + AvailableLength;
		for (bool flag = true; !endPoint.IsAlmostEqualTo(((Curve)arc).GetEndPoint(1)); flag = !flag)
		{
			if (num6 >= 1.0)
			{
				Line item = Line.CreateBound((list.Count == 0) ? ((Curve)arc).Evaluate(AvailableLength, true) : ((Curve)list.Last()).GetEndPoint(1), ((Curve)arc).GetEndPoint(1));
				list.Add(item);
				return list;
			}
			Line line = null;
			XYZ start = ((Curve)arc).Evaluate(num6, true);
			line = Line.CreateBound((list.Count == 0) ? ((Curve)arc).Evaluate(AvailableLength, true) : ((Curve)list.Last()).GetEndPoint(1), start);
			list.Add(line);
			if (flag)
			{
				num6 += num4;
			}
			else
			{
				num6 += num3;
			}
			CHangeHordeLength();
		}
		return list;
	}

	private double calculationOffSetToCutHerd(Arc arc, double lineLength)
	{
		double radius = arc.Radius;
		// Gives the arc length subtended by a chord, r times 2·asin(c/2r); r = 1 and c = 1 give
		// π/3 ≈ 1.047. A chord longer than the diameter gives NaN from Math.Asin.
		double num = 2.0 * Math.Asin(lineLength / (radius * 2.0));
		return radius * num;
	}

	public List<Line> SplitCurves(double hordeLength1, double hordeLength2, bool deleteEachSecond)
	{
		_deleteEachSecond = deleteEachSecond;
		_restlHorde = hordeLength1;
		_LastSecondHorde = hordeLength2;
		// A negative second length with deletion becomes a height offset. For example, 3 and -1
		// give _difference 1 and both lengths 2. A negative length larger than the first returns
		// no lines.
		if (_deleteEachSecond && hordeLength2 < 0.0)
		{
			_deleteEachSecond = false;
			if (hordeLength1 < Math.Abs(hordeLength2))
			{
				return new List<Line>();
			}
			_difference = Math.Abs(hordeLength2);
			_LastSecondHorde = hordeLength1 + hordeLength2;
			_restlHorde = _LastSecondHorde;
		}
		// IsFirst and the recorded indices are not reset here, so repeated calls on one instance
		// continue from the state earlier calls left.
		if (_deleteEachSecond)
		{
			return fixArraySize(split());
		}
		return split();
	}
}
