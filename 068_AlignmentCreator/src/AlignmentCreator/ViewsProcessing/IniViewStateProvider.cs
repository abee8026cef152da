/*
 * Prepares views for line drawing. SetViews stores the document, the views and the line category
 * ids, then for each view detaches its template and makes Lines and the given categories visible.
 * Because it changes view settings, it needs an open transaction, which InterfaceManager.Init runs
 * within.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace AlignmentCreator.ViewsProcessing
{
	public class IniViewStateProvider
	{
		private IList<View> views;

		private Document document;

		private IList<ElementId> lineCategoryIds;

		public IniViewStateProvider()
		{
		}

		public void SetViews(Document doc, IList<View> views, IList<ElementId> lineCatIds)
		{
			this.views = views;
			this.document = doc;
			this.lineCategoryIds = lineCatIds;
			this.ApplyToViews();
		}

		private void ApplyToViews()
		{
			foreach (View view in this.views)
			{
				// The template is cleared first so the visibility changes below apply to the view
				// itself.
				this.ResetViewTemplate(view);
				this.ShowLineCategories(view);
				this.ShowLinesCategory(view);
			}
		}

		private void ShowLineCategories(View a)
		{
			Category item = this.document.Settings.Categories[BuiltInCategory.OST_Lines];
			// If Lines was hidden, it is shown, but every subcategory that can be hidden is
			// hidden. This leaves only the ids in lineCategoryIds, which the next loop unhides,
			// visible.
			bool flag = a.GetCategoryHidden(item.Id);
			if (flag)
			{
				a.SetCategoryHidden(item.Id, false);
				foreach (Category subCategory in item.SubCategories)
				{
					bool flag1 = a.CanCategoryBeHidden(subCategory.Id);
					if (flag1)
					{
						a.SetCategoryHidden(subCategory.Id, true);
					}
				}
			}
			foreach (ElementId categoryId in this.lineCategoryIds)
			{
				// Ids whose category cannot be hidden are skipped.
				bool flag2 = a.CanCategoryBeHidden(categoryId);
				if (!flag2)
				{
					continue;
				}
				a.SetCategoryHidden(categoryId, false);
			}
		}

		private void ResetViewTemplate(View a)
		{
			a.ViewTemplateId = ElementId.InvalidElementId;
		}

		private void ShowLinesCategory(View a)
		{
			Category item = this.document.Settings.Categories[BuiltInCategory.OST_Lines];
			a.GetCategoryHidden(item.Id);
			bool flag = a.CanCategoryBeHidden(item.Id);
			if (flag)
			{
				a.SetCategoryHidden(item.Id, false);
			}
		}
	}
}
