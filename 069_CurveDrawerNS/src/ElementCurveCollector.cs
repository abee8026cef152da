/*
 * Gathers Revit elements and their curves: lists of element ids, elements, curves and points, a
 * map from element to curve, and a map from point to element, with an IRTreeXYZComparer and a
 * curve pair trimmer alongside. CollectorFilterCache has slots that map a reference to a long id,
 * a reference, element or element-curve pair to an ElementId, and a curve to its points.
 * ElementFilterContext pairs a set of long ids with an element predicate. TransformContext links a
 * transform to the collector, and PointContext links a point to a TransformContext.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.Common.XYZComparerNS;

internal sealed class ElementCurveCollector
{
	private readonly CurveProvider curveProvider;

	private readonly Dictionary<XYZ, Element> elementsByPoint;

	private readonly Autodesk.Revit.DB.Document document;

	private readonly List<XYZ> points;

	private readonly ICurvePairTrimmer curvePairTrimmer;

	private readonly List<ElementId> elementIds;

	private readonly List<Autodesk.Revit.DB.Curve> curves;

	private readonly List<Element> elements;

	private readonly Dictionary<Element, Autodesk.Revit.DB.Curve> curvesByElement;

	private readonly IRTreeXYZComparer pointComparer;

	private sealed class TransformContext
	{
		public Transform transform;

		public ElementCurveCollector owner;
	}

	[Serializable]
	private sealed class CollectorFilterCache
	{
		public static readonly CollectorFilterCache Instance = new CollectorFilterCache();

		public static Func<Reference, long> referenceIdFunc;

		public static Func<Reference, ElementId> referenceElementIdFunc;

		public static Func<Element, ElementId> elementIdFunc;

		public static Func<KeyValuePair<Element, Autodesk.Revit.DB.Curve>, ElementId> pairElementIdFunc;

		public static Func<Autodesk.Revit.DB.Curve, IEnumerable<XYZ>> curvePointsFunc;
	}

	private sealed class ElementFilterContext
	{
		public HashSet<long> ids;

		public Func<Element, bool> filter;
	}

	private sealed class PointContext
	{
		public XYZ point;

		public TransformContext owner;
	}

	private sealed class PointHolder
	{
		public XYZ point;
	}
}
