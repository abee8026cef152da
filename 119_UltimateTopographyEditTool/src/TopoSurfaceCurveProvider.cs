/*
 * Splits the curves of a topography element by handing the work to one of two providers, chosen by
 * the element's type. A Toposolid goes to the curve converter, and a TopographySurface goes to the
 * topography-surface provider. An invalid id, a missing or invalidated element, or any other
 * element type gives a pair of empty lists instead.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopoSurfaceCurveProvider : ICurveSplitResultProvider
{
	private readonly CurveConverterBase m_ToposolidCurveProvider;
	private readonly TopographySurfaceCurveProvider m_TopographySurfaceCurveProvider;
	public TopoSurfaceCurveProvider(CurveConverterBase toposolidCurveProvider, TopographySurfaceCurveProvider topographySurfaceCurveProvider)
	{
		m_ToposolidCurveProvider = toposolidCurveProvider;
		m_TopographySurfaceCurveProvider = topographySurfaceCurveProvider;
	}
	public (IList<Curve>, IList<IList<Curve>>) SplitCurves(Document document, ElementId elementId)
	{
		// Both early exits return new, empty lists rather than null, so callers can enumerate the
		// result.
		if (!IsValidElement(document, elementId))
			return (new List<Curve>(), new List<IList<Curve>>());
		ICurveSplitResultProvider provider = GetProvider(document, elementId);
		if (provider == null)
			return (new List<Curve>(), new List<IList<Curve>>());
		return provider.SplitCurves(document, elementId);
	}
	private ICurveSplitResultProvider GetProvider(Document document, ElementId elementId)
	{
		Element element = document.GetElement(elementId);
		// A Toposolid is tested before a TopographySurface.
		if (element is Toposolid)
			return m_ToposolidCurveProvider;
		if (element is TopographySurface)
			return m_TopographySurfaceCurveProvider;
		return null;
	}
	private bool IsValidElement(Document document, ElementId elementId)
	{
		if (elementId.Equals(ElementId.InvalidElementId))
			return false;
		return document.GetElement(elementId)?.IsValidObject ?? false;
	}
}
