/*
 * Selection filter that rejects elements whose id is in the exclusion list, lets
 * FloorRoofSelectionFilter decide for the rest, and passes every reference.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using DorleLin.Common.Filters;

internal sealed class ExcludingSelectionFilter : ISelectionFilter
{
	private List<ElementId> excludedIds;

	public ExcludingSelectionFilter(List<ElementId> ids)
	{
		excludedIds = ids;
	}

	public bool AllowElement(Element element)
	{
		// The exclusion check short-circuits first, and a new FloorRoofSelectionFilter is created
		// on each call.
		return !excludedIds.Any((ElementId id) => element.Id.Equals(id)) && new FloorRoofSelectionFilter().AllowElement(element);
	}

	public bool AllowReference(Reference reference, XYZ position)
	{
		return true;
	}
}
