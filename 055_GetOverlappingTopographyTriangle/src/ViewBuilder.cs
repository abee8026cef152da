/*
 * Creates an isometric 3D view with display limits removed so that topography, floors, roofs and
 * generic models can be seen. It uses the first 3D view family type, turns off the section box,
 * crop box and template, removes filters, shows the four categories, and unhides individually
 * hidden elements. A failure in any single filter, category or unhide step is ignored so that the
 * view is still returned. Creating the view needs an open transaction on the document.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal static class ViewBuilder
{
	public static View3D CreateIsolatedView(Document document)
	{
		// FirstOrDefault gives null when the document has no 3D view type, and CreateIsometric
		// then fails.
		ViewFamilyType viewFamilyType = (from ViewFamilyType t in new FilteredElementCollector(document).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
		where t.ViewFamily == ViewFamily.ThreeDimensional
		select t).FirstOrDefault<ViewFamilyType>();
		View3D view3D = View3D.CreateIsometric(document, viewFamilyType.Id);
		view3D.IsSectionBoxActive = false;
		view3D.CropBoxActive = false;
		view3D.CropBoxVisible = false;
		view3D.ViewTemplateId = ElementId.InvalidElementId;
		foreach (ElementId filter in view3D.GetFilters())
		{
			try
			{
				view3D.RemoveFilter(filter);
			}
			catch
			{
			}
		}
		List<BuiltInCategory> list = new List<BuiltInCategory>
		{
			BuiltInCategory.OST_Topography,
			BuiltInCategory.OST_Floors,
			BuiltInCategory.OST_Roofs,
			BuiltInCategory.OST_GenericModel
		};
		foreach (BuiltInCategory builtInCategory in list)
		{
			try
			{
				Category category = Category.GetCategory(document, builtInCategory);
				bool flag = category != null;
				if (flag)
				{
					view3D.SetCategoryHidden(category.Id, false);
				}
			}
			catch
			{
			}
		}
		// Collects elements in this view that are hidden one by one rather than through their
		// category, so they can be unhidden in one call.
		List<Element> list2 = new FilteredElementCollector(document, view3D.Id).WhereElementIsNotElementType()
			.Where((Element e) => e.Category != null)
			.Cast<Element>()
			.Where((Element e) => e.IsHidden(view3D))
			.ToList<Element>();
		bool flag4 = CollectionHelper.HasItems(list2);
		if (flag4)
		{
			try
			{
				view3D.UnhideElements(list2.Select((Element e) => e.Id).ToList<ElementId>());
			}
			catch
			{
			}
		}
		return view3D;
	}
}
