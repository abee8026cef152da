/*
 * Holds a view template id, a flag for whether the main category is hidden, and per-category
 * visibility flags, so the three can be passed around together.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace DistanceBetweenPoints.Common;

public class VisibilityInfo
{
	private ElementId templateId;

	private bool isMainCategoryHidden;

	private Dictionary<Category, bool> categoryVisibilityDictionary;

	public ElementId TemplateId
	{
		get
		{
			return templateId;
		}
		set
		{
			templateId = value;
		}
	}

	public bool IsMainCategoryHidden
	{
		get
		{
			return isMainCategoryHidden;
		}
		set
		{
			isMainCategoryHidden = value;
		}
	}

	public Dictionary<Category, bool> CategoryVisibilityDictionary
	{
		get
		{
			return categoryVisibilityDictionary;
		}
		set
		{
			categoryVisibilityDictionary = value;
		}
	}

	/// <summary>
	/// The dictionary is stored by reference, so later changes made by the caller show through.
	/// </summary>
	public VisibilityInfo(ElementId templateId, bool isMainCategoryHidden, Dictionary<Category, bool> categoryVisibilityDictionary)
	{
		TemplateId = templateId;
		IsMainCategoryHidden = isMainCategoryHidden;
		CategoryVisibilityDictionary = categoryVisibilityDictionary;
	}
}
