/*
 * Dispatches point queries for an element to one of three sources, chosen by element kind. Each
 * public method resolves a provider the same way and returns a new empty list when none matches,
 * instead of calling through.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElementPointRouter : IElementPointProvider
{
	public ElementPointRouter(IPointExtractor pointExtractor, SurfaceGeometrySource surfaceSource, ISelectionFilterFactory selectionFilter, LinkedGeometrySource linkedSource)
	{
		
		this.pointExtractor = pointExtractor;
		this.surfaceSource = surfaceSource;
		this.selectionFilter = selectionFilter;
		this.linkedSource = linkedSource;
	}

	public IList<XYZ> GetBoundaryPoints(Element element)
	{
		var provider = ResolveProvider(element);
		if (provider == null)
			return new List<XYZ>();
		return provider.GetBoundaryPoints(element);
	}

	public IList<XYZ> GetOutlinePoints(Element element)
	{
		var provider = ResolveProvider(element);
		if (provider == null)
			return new List<XYZ>();
		return provider.GetOutlinePoints(element);
	}

	public IList<XYZ> GetInteriorPoints(Element element)
	{
		var provider = ResolveProvider(element);
		if (provider == null)
			return new List<XYZ>();
		return provider.GetInteriorPoints(element);
	}

	public IList<XYZ> GetSplitPoints(Element element)
	{
		var provider = ResolveProvider(element);
		if (provider == null)
			return new List<XYZ>();
		return provider.GetSplitPoints(element);
	}

	/// <summary>
	/// The order of the checks matters. The selection filter's IsEditable test runs first, so any
	/// element it accepts goes to linkedSource, even a TopographySurface or a Toposolid. After
	/// that, a TopographySurface goes to surfaceSource, a Toposolid goes to pointExtractor, and any
	/// other element gets null.
	/// </summary>
	IElementPointProvider ResolveProvider(Element element)
	{
		if (IsLinked(element))
			return linkedSource;
		if ((element is TopographySurface))
			return surfaceSource;
		if ((element is Toposolid))
			return pointExtractor;
		return null;
	}

	private bool IsLinked(Element element)
	{
		return selectionFilter.IsEditable(element);
	}

	private readonly IPointExtractor pointExtractor;
	private readonly SurfaceGeometrySource surfaceSource;
	private readonly ISelectionFilterFactory selectionFilter;
	private readonly LinkedGeometrySource linkedSource;
}
