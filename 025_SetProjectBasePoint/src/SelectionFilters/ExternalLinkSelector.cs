/*
 * Selection filter that accepts only linked Revit models, import instances and point clouds, and
 * refuses every pick of a reference inside an element.
 */
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

namespace SetProjectBasePoint.SelectionFilters
{
    public class ExternalLinkSelector : ISelectionFilter
    {
        bool ISelectionFilter.AllowElement(Autodesk.Revit.DB.Element elem)
        {
            return elem is RevitLinkInstance
                   || elem is ImportInstance
                   || elem is PointCloudInstance;
        }

        /// <summary>
        /// Returning false means faces, edges and points cannot be picked.
        /// </summary>
        bool ISelectionFilter.AllowReference(Autodesk.Revit.DB.Reference reference, XYZ position)
        {
            return false;
        }
    }
}
