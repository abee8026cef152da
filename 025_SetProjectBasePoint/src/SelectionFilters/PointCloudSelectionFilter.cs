/*
 * Selection filter that lets the user pick only point cloud instances as whole elements;
 * references inside elements are always refused.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace SetProjectBasePoint.SelectionFilters
{
    public class PointCloudSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return elem is PointCloudInstance;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
