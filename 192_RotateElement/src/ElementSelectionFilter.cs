/*
 * Limits Revit picking to family instances that can be rotated. The family must be valid, its
 * category must be a model category listed in the document's categories, it must be placed on one
 * level, and it must be editable or in-place. References are never filtered.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Linq;

namespace RotateElement.Common
{
	internal sealed class ElementSelectionFilter : ISelectionFilter
	{
		public bool AllowElement(Element elem)
		{
			return IsRotatable(elem);
		}

		public bool AllowReference(Reference reference, XYZ position)
		{
			return true;
		}

		private bool IsRotatable(Element e)
		{
			if (!(e is FamilyInstance familyInstance))
			{
				return false;
			}
			if (familyInstance.Symbol?.Family?.IsValidObject != true)
			{
				return false;
			}
			// An instance with no category fails here, because no document category's id equals a
			// null id.
			if (!familyInstance.Document.Settings.Categories.Cast<Category>().Any((Category c) => c.Id.Equals(familyInstance.Category?.Id)))
			{
				return false;
			}
			if (!familyInstance.Symbol.Category.CategoryType.Equals(CategoryType.Model))
			{
				return false;
			}
			if (!familyInstance.Symbol.Family.FamilyPlacementType.Equals(FamilyPlacementType.OneLevelBased))
			{
				return false;
			}
			if (!familyInstance.Symbol.Family.IsEditable && !familyInstance.Symbol.Family.IsInPlace)
			{
				return false;
			}
			return true;
		}
	}
}
