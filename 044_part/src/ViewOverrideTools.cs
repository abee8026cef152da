/*
 * Changes how Revit elements appear in views. It can hide or unhide them across several views
 * inside one named transaction, or give them a halftone, semi-transparent, highlight-colored
 * override. Each method first drops invalid elements and elements without a category, and returns
 * early when none remain. Failures on single views or elements are swallowed so the rest are still
 * processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;
internal static class ViewOverrideTools
{
	public static Autodesk.Revit.DB.Color HighlightColor = new Autodesk.Revit.DB.Color(0, 59, 189);
	public static void HideElementsInViews(List<View> views, List<Element> elements, string transactionName)
	{
		elements = elements.Where((Element element) => element.IsValidObject && element.Category != null).ToList();
		if (!elements.HasItems<Element>())
		{
			return;
		}
		// The views list must not be empty, because the transaction is opened on the first view's
		// document.
		using (Transaction transaction = new Transaction((from view in views
		select view.Document).First<Document>()))
		{
			transaction.Start(transactionName);
			foreach (View view in views)
			{
				// A view that rejects the hide is skipped, and the changes to the other views
				// still commit together.
				try
				{
					view.HideElements((from element in elements
					select element.Id).ToList<ElementId>());
				}
				catch
				{
				}
			}
			transaction.Commit();
		}
	}
	public static void UnhideElementsInViews(List<View> views, List<Element> elements, string transactionName)
	{
		elements = elements.Where((Element element) => element.IsValidObject && element.Category != null).ToList();
		if (!elements.HasItems<Element>())
		{
			return;
		}
		using (Transaction transaction = new Transaction((from view in views
		select view.Document).First<Document>()))
		{
			transaction.Start(transactionName);
			foreach (View view in views)
			{
				try
				{
					view.UnhideElements((from element in elements
					select element.Id).ToList<ElementId>());
				}
				catch
				{
				}
			}
			transaction.Commit();
		}
	}
	/// <summary>
	/// This method opens no transaction, so it must be called inside one, as Revit requires for
	/// changing overrides or display style.
	/// </summary>
	public static void ApplyHalftoneOverrides(Document document, List<View> views, List<Element> elements, Autodesk.Revit.DB.Color highlightColor)
	{
		if (null == document)
		{
			return;
		}
		if (!document.IsValidObject)
		{
			return;
		}
		elements = (from element in elements
		where element.IsValidObject && null != element.Category
		select element).ToList<Element>();
		if (!elements.HasItems<Element>())
		{
			return;
		}
		// The first fill pattern whose target is Drafting supplies the pattern id for the surface
		// foreground and cut background fills.
		FillPatternElement fillPatternElement = new FilteredElementCollector(document).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().FirstOrDefault((FillPatternElement pattern) => pattern.GetFillPattern().Target == FillPatternTarget.Drafting);
		foreach (View view in views)
		{
			if (view.AreGraphicsOverridesAllowed())
			{
				try
				{
					View3D view3D = view as View3D;
					if (view3D != null)
					{
						// Only 3D views are switched to shaded with edges. A view that refuses the
						// change keeps its style and still gets the overrides.
						view.DisplayStyle = DisplayStyle.ShadingWithEdges;
					}
				}
				catch (Exception)
				{
				}
				foreach (Element element in elements)
				{
					OverrideGraphicSettings elementOverrides = view.GetElementOverrides(element.Id);
					// An element whose projection line color already equals highlightColor is left
					// untouched. The overrides below set the lines to black, not to
					// highlightColor.
					if (elementOverrides.ProjectionLineColor.IsValid)
					{
						Autodesk.Revit.DB.Color projectionLineColor = elementOverrides.ProjectionLineColor;
						bool alreadyHighlighted = projectionLineColor.Red.Equals(highlightColor.Red) && projectionLineColor.Green.Equals(highlightColor.Green) && projectionLineColor.Blue.Equals(highlightColor.Blue);
						if (alreadyHighlighted)
						{
							continue;
						}
					}
					// The override uses halftone, 50 percent transparency, solid black lines of
					// weight 5, and highlight-colored surface and cut fills.
					elementOverrides.SetHalftone(true);
					elementOverrides.SetSurfaceTransparency(50);
					elementOverrides.SetProjectionLineWeight(5);
					elementOverrides.SetCutLineWeight(5);
					Autodesk.Revit.DB.Color color = new Autodesk.Revit.DB.Color(0, 0, 0);
					elementOverrides.SetProjectionLineColor(color);
					elementOverrides.SetCutLineColor(color);
					elementOverrides.SetProjectionLinePatternId(LinePatternElement.GetSolidPatternId());
					elementOverrides.SetSurfaceBackgroundPatternColor(highlightColor);
					elementOverrides.SetSurfaceForegroundPatternColor(highlightColor);
					elementOverrides.SetCutBackgroundPatternColor(highlightColor);
					elementOverrides.SetCutForegroundPatternColor(highlightColor);
					elementOverrides.SetCutBackgroundPatternId(fillPatternElement.Id);
					elementOverrides.SetSurfaceForegroundPatternId(fillPatternElement.Id);
					try
					{
						view.SetElementOverrides(element.Id, elementOverrides);
					}
					catch
					{
					}
				}
			}
		}
	}
}
