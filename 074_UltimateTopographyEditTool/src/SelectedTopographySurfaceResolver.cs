/*
 * Finds the single topography surface that the current selection points at. It tries three routes
 * in order and returns the first non-null result. The first route filters the selection itself for
 * surfaces. Failing that, a single editable element is resolved to the host of its sub-region, and
 * failing that, a single visible element is followed to its building pad and then to the pad's
 * host. Each route gives null unless exactly one selected element passes its filter. The two
 * routes that reach a host return it only if it also passes SelectionFilter.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SelectedTopographySurfaceResolver : ISurfaceFactory
{
	public SelectedTopographySurfaceResolver(ISelectionFilterFactory i)
	{
		this.selectionFilterFactory = i;
	}

	public TopographySurface CreateSurface(UIApplication i)
	{
		return this.FindSelectedSurface(i) ?? this.FindSurfaceFromSubRegion(i) ?? this.FindSurfaceFromBuildingPad(i);
	}

	private TopographySurface FindSurfaceFromBuildingPad(UIApplication i)
	{
		Document document = i.ActiveUIDocument.Document;
		// Cast assumes IsVisibleElement lets through only TopographySurface elements; any other
		// type would throw InvalidCastException while the list is built.
		List<TopographySurface> surfaces = i.ActiveUIDocument.Selection.GetElementIds().Select(new Func<ElementId, Element>(document.GetElement)).Where(new Func<Element, bool>(this.selectionFilterFactory.IsVisibleElement)).Cast<TopographySurface>().ToList<TopographySurface>();
		if (surfaces.Count != 1)
		{
			return null;
		}
		BuildingPad buildingPad = document.GetElement(surfaces[0].AssociatedBuildingPadId) as BuildingPad;
		if (buildingPad == null)
		{
			return null;
		}
		TopographySurface topographySurface = document.GetElement(buildingPad.HostId) as TopographySurface;
		if (!this.selectionFilterFactory.SelectionFilter(topographySurface))
		{
			return null;
		}
		return topographySurface;
	}

	private TopographySurface FindSurfaceFromSubRegion(UIApplication i)
	{
		List<TopographySurface> surfaces = i.ActiveUIDocument.Selection.GetElementIds().Select(new Func<ElementId, Element>(i.ActiveUIDocument.Document.GetElement)).Where(new Func<Element, bool>(this.selectionFilterFactory.IsEditableElement)).Cast<TopographySurface>().ToList<TopographySurface>();
		if (surfaces.Count != 1)
		{
			return null;
		}
		// Zero or several matches already returned null above, so surfaces[0] is the single match.
		TopographySurface topographySurface = i.ActiveUIDocument.Document.GetElement(surfaces[0].AsSiteSubRegion().HostId) as TopographySurface;
		if (!this.selectionFilterFactory.SelectionFilter(topographySurface))
		{
			return null;
		}
		return topographySurface;
	}

	private TopographySurface FindSelectedSurface(UIApplication i)
	{
		List<TopographySurface> surfaces = i.ActiveUIDocument.Selection.GetElementIds().Select(new Func<ElementId, Element>(i.ActiveUIDocument.Document.GetElement)).Where(new Func<Element, bool>(this.selectionFilterFactory.SelectionFilter)).Cast<TopographySurface>().ToList<TopographySurface>();
		if (surfaces.Count != 1)
		{
			return null;
		}
		return surfaces.First<TopographySurface>();
	}

	private readonly ISelectionFilterFactory selectionFilterFactory;
}
