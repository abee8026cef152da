/*
 * Base for classes that approximate walls with straight chords by wrapping Splitter. The static
 * helpers build a new Splitter per call and return its chords as lines or via ToPoints. The
 * instance path stores lengths, mode and rotation in fields, then Approximate hands _curves to the
 * abstract overload and returns _createdElements, neither of which this class assigns. SplitCurve
 * and Rotate are helpers that use those stored fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using PluginLib.Extensions;
namespace prjAAWProperties.ApproximateWallPath.Splitter.Splitters;

public abstract class AbstractElementSplitter
{
	protected List<Element> _createdElements;

	protected List<Curve> _curves;

	protected bool _deleteEachSecond;

	protected Document _doc;

	private double _firstHorde;

	protected double _hordeLength1;

	protected double _hordeLength2;

	protected double _minHordeLength;

	private double _rotateAngle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly List<Element> _elements;

	public List<Element> Elements => _elements;

	public AbstractElementSplitter(List<Element> e)
	{
		_elements = e;
	}

	public static List<XYZ> SplitCurves(IEnumerable<Curve> curves, double hordeLength1, double hordeLength2, bool deleteEachSecond, double minHordeLength = 0.0)
	{
		Splitter splitter = new Splitter(curves, minHordeLength);
		return splitter.SplitCurves(hordeLength1, hordeLength2, deleteEachSecond).ToPoints();
	}

	public static List<Line> SplitCurvesLines(IEnumerable<Curve> curves, double hordeLength1, double hordeLength2, bool deleteEachSecond, double minHordeLength = 0.0)
	{
		Splitter splitter = new Splitter(curves, minHordeLength);
		return splitter.SplitCurves(hordeLength1, hordeLength2, deleteEachSecond);
	}

	public List<Element> Approximate(double hordeLength, double secondHordeLength, bool deleteEachSecond, double rotateAngle, List<Wall> sourceWalls)
	{
		// A null or empty wall list returns an empty list before any field is set.
		if (sourceWalls.IsNullOrEmpty())
		{
			return new List<Element>();
		}
		_deleteEachSecond = deleteEachSecond;
		_hordeLength1 = hordeLength;
		_hordeLength2 = secondHordeLength;
		_rotateAngle = rotateAngle;
		Approximate(sourceWalls, _curves.ToArray());
		return _createdElements;
	}

	protected List<Line> SplitCurve(params Curve[] curves)
	{
		Splitter splitter = new Splitter(curves, _minHordeLength);
		List<Line> list = splitter.SplitCurves(_hordeLength1, _hordeLength2, _deleteEachSecond);
		return list;
	}

	protected List<Line> Rotate(List<Line> toArray)
	{
		// Rotates each chord about the vertical axis through its own midpoint by _rotateAngle; an
		// angle of zero returns the same list instance unchanged.
		if (_rotateAngle == 0.0)
		{
			return toArray;
		}
		List<Line> list = new List<Line>();
		int num = 0;
		while (num < toArray.Count)
		{
			Line line = toArray[num];
			Transform transform = Transform.CreateRotationAtPoint(XYZ.BasisZ, _rotateAngle, ((Curve)line).Midpoint());
			list.Add(((Curve)line).CreateTransformed(transform) as Line);
			num++;
		}
		return list;
	}

	public abstract void SpecificActions();

	protected abstract void Approximate(List<Wall> sourceWalls, params Curve[] curve);
}
