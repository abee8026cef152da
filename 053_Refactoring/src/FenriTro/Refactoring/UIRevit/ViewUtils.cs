using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace FenriTro.Refactoring.UIRevit
{
    /// <summary>
    /// View helpers of the terrain tools: the earlier view of the same name, and showing linked
    /// members for a ground search and undoing it.
    /// </summary>
    public static class ViewUtils
    {
        /// <summary>
        /// The last view of the same kind and name created before this one; the view itself when
        /// there is none.
        /// </summary>
        public static View GetPreviousViewWithTheSameName(View view)
        {
            var previous = new FilteredElementCollector(view.Document).OfClass(view.GetType()).Cast<View>()
                .Where(v => v.Name == view.Name && v.Id.IntegerValue < view.Id.IntegerValue)
                .OrderBy(v => v.Id.IntegerValue)
                .LastOrDefault();
            return previous ?? view;
        }

        /// <summary>
        /// Ends the temporary hide/isolate that a ground search left in the view.
        /// </summary>
        public static void ResetVisibility(this View view)
        {
            view.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
        }

        /// <summary>
        /// Unhides the given members in the view.
        /// </summary>
        public static void ShowElements(this View view, List<List<ElementId>> elementIds)
        {
            view.UnhideElements(elementIds.SelectMany(ids => ids).ToList());
        }

        /// <summary>
        /// Puts the view's visibility back after a ground search of one link.
        /// </summary>
        public static void ViewHideSet(this View view)
        {
            view.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
        }
    }
}
