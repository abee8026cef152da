/*
 * Prepares a set of views so that one category stands out. HideCategories stores the document,
 * views and bundle categories, then processes each view in turn. It removes the view template,
 * halftones every category except lines, generic models, the given category and the bundle
 * categories, and unhides the bundle categories. It also reveals generic models and halftones each
 * element of the given category one at a time. The other public methods reuse the stored document
 * and views to hide or unhide single elements or reveal a category, so they need HideCategories to
 * have run first.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ViewVisibilityManager : ICategoryFilter
{
	private IList<View> views;

	private Document document;

	private IList<ElementId> bundleCategories;

	private IList<ElementId> excludedCategories;

	/// <summary>
	/// Categories never halftoned as a whole; HideCategories appends the given category to a new
	/// list, leaving this one unchanged.
	/// </summary>
	private readonly IList<ElementId> defaultExcludedCategories = new List<ElementId>()
	{
		new ElementId(BuiltInCategory.OST_Lines),
		new ElementId(BuiltInCategory.OST_GenericModel)
	};

	public ViewVisibilityManager()
	{
	}

	public void HideCategories(Document currentDoc, IList<View> views, IList<ElementId> bundleCategories, ElementId elementId)
	{
		this.views = views;
		document = currentDoc;
		this.bundleCategories = bundleCategories;
		excludedCategories = defaultExcludedCategories.Append(elementId).ToList();
		PrepareViews(elementId);
	}

	/// <summary>
	/// Reveals the category in each stored view where it is hidden, then hides its elements
	/// individually through RevealCategory.
	/// </summary>
	public void HideCategory(BuiltInCategory category)
	{
		foreach (View view in views)
		{
			RevealCategory(view, category);
		}
	}

	/// <summary>
	/// Unhides the element in each stored view where it can be hidden and currently is.
	/// </summary>
	public void HideCategory(ElementId elementId)
	{
		Element element = document.GetElement(elementId);
		foreach (View view2 in views)
		{
			UnhideElement(view2, element);
		}
	}

	/// <summary>
	/// Hides the element in each stored view where it can be hidden and is not yet hidden.
	/// </summary>
	public void ShowCategory(ElementId elementId)
	{
		Element element = document.GetElement(elementId);
		foreach (View view2 in views)
		{
			HideElement(view2, element);
		}
	}

	/// <summary>
	/// Like ShowCategory, but skips the stored view whose Id equals the given view's Id.
	/// </summary>
	public void HideCategory(ElementId elementId, View view)
	{
		Element element = document.GetElement(elementId);
		foreach (View view2 in views)
		{
			if (!view.Id.Equals(view2.Id))
			{
				HideElement(view2, element);
			}
		}
	}

	private void HideElement(View view, Element element)
	{
		// Elements that cannot be hidden, or are already hidden, are skipped, so HideElements only
		// runs when it changes something.
		if (!element.CanBeHidden(view) || element.IsHidden(view))
		{
			return;
		}

		view.HideElements(new List<ElementId>
		{
			element.Id
		});
	}

	private void UnhideElement(View view, Element element)
	{
		if (!element.CanBeHidden(view) || !element.IsHidden(view))
		{
			return;
		}

		view.UnhideElements(new List<ElementId>
		{
			element.Id
		});
	}

	private void PrepareViews(ElementId elementId)
	{
		foreach (View view in views)
		{
			RemoveViewTemplate(view);
			HalftoneCategories(view);
			ShowBundleCategories(view);
			RevealGenericModels(view);
			HalftoneCategoryElements(view, elementId);
		}
	}

	private void HalftoneCategoryElements(View view, ElementId category2BeHidden)
	{
		if (!view.AreGraphicsOverridesAllowed())
		{
			return;
		}

		// The category id's numeric value is cast to BuiltInCategory, and only elements collected
		// in this view are halftoned.
		IList<ElementId> list = new FilteredElementCollector(document, view.Id)
			.OfCategory((BuiltInCategory)category2BeHidden.Value).Select(delegate(Element x)
			{
				ElementId id = x.Id;
				return id;
			}).ToList();

		foreach (ElementId item in list)
		{
			HalftoneElement(view, item);
		}
	}

	private void HalftoneElement(View view, ElementId elementId)
	{
		// Existing element overrides are read and only halftone is changed, so other override
		// settings are kept.
		OverrideGraphicSettings elementOverrides = view.GetElementOverrides(elementId);
		elementOverrides.SetHalftone(true);
		view.SetElementOverrides(elementId, elementOverrides);
	}

	private void ShowBundleCategories(View view)
	{
		Category category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);
		// When the whole lines category is hidden, it is shown while each hideable subcategory is
		// hidden, so only the parent becomes visible.
		if (view.GetCategoryHidden(category.Id))
		{
			view.SetCategoryHidden(category.Id, hide: false);
			foreach (Category subCategory in category.SubCategories)
			{
				if (view.CanCategoryBeHidden(subCategory.Id))
				{
					view.SetCategoryHidden(subCategory.Id, hide: true);
				}
			}
		}

		// Bundle categories end up visible even though HalftoneCategories left them untouched.
		foreach (ElementId item in bundleCategories)
		{
			if (view.CanCategoryBeHidden(item))
			{
				view.SetCategoryHidden(item, hide: false);
			}
		}
	}

	private void HalftoneCategories(View view)
	{
		if (!view.AreGraphicsOverridesAllowed())
		{
			return;
		}

		foreach (Category category in document.Settings.Categories)
		{
			ElementId elementId = category.Id;
			if (!excludedCategories.Contains(elementId))
			{
				// An exception for one category is swallowed so the loop goes on with the
				// remaining categories.
				try
				{
					HalftoneCategory(category, view);
				}
				catch
				{
				}
			}
		}
	}

	private void HalftoneCategory(Category category, View view)
	{
		// Returning here also skips the bundle category's subcategories, since recursion happens
		// below.
		if (bundleCategories.Contains(category.Id))
		{
			return;
		}

		OverrideGraphicSettings categoryOverrides = view.GetCategoryOverrides(category.Id);
		categoryOverrides = categoryOverrides.SetHalftone(halftone: true);
		// Topography also gets 90 percent surface transparency on top of the halftone.
		if (category.Id.Equals(new ElementId(BuiltInCategory.OST_Topography)))
		{
			categoryOverrides.SetSurfaceTransparency(90);
		}

		// Overrides are only applied where the view allows it, but subcategories are still visited
		// either way.
		if (view.IsCategoryOverridable(category.Id))
		{
			view.SetCategoryOverrides(category.Id, categoryOverrides);
		}

		foreach (object subCategory in category.SubCategories)
		{
			HalftoneCategory(subCategory as Category, view);
		}
	}

	private void RemoveViewTemplate(View view)
	{
		view.ViewTemplateId = ElementId.InvalidElementId;
	}

	private void RevealGenericModels(View view)
	{
		RevealCategory(view, BuiltInCategory.OST_GenericModel);
	}

	private void RevealCategory(View view, BuiltInCategory category)
	{
		Category category2 = document.Settings.Categories.get_Item(category);
		// Does nothing unless the category is both hidden and hideable; an already visible
		// category keeps its elements visible.
		if (!view.GetCategoryHidden(category2.Id) || !view.CanCategoryBeHidden(category2.Id))
		{
			return;
		}

		view.SetCategoryHidden(category2.Id, hide: false);
		HideCategoryElements(view, category);
	}

	private void HideCategoryElements(View view, BuiltInCategory category)
	{
		List<ElementId> elementIds = new FilteredElementCollector(document, view.Id)
			.OfCategory(category)
			.Where((Element x) => x.CanBeHidden(view))
			.Where((Element x) => !x.IsHidden(view))
			.Select(delegate(Element x)
			{
				ElementId id = x.Id;
				return id;
			}).ToList();
		// HideElements is only called with a non-empty list.
		if (!CollectionHelper.IsNullOrEmpty(elementIds))
		{
			view.HideElements(elementIds);
		}
	}
}
