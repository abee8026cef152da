/*
 * Selection filter for picking walls. It accepts only Wall elements, and any reference on an
 * accepted element.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace PasteRailing.Common.RevitFilters;

public class Filters
{
    /// <summary>
    /// Each read creates a new filter instance.
    /// </summary>
    public static ISelectionFilter WallFilter => new WallSelectionFilter();

    #region Classes

    private sealed class WallSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            bool isWall = elem is Wall;

            return isWall;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }

    #endregion
}
