/*
 * Selection filter that admits only Wall elements and places no limit on which reference of an
 * admitted element is picked.
 */
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
    using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace prjUE
{
    public class WallSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Autodesk.Revit.DB.Element elem)
        {
            if (!(elem is Autodesk.Revit.DB.Wall))
                return false;
            else
                return true;
        }
        public bool AllowReference(Reference reference, XYZ position)
        {
            // Every reference passes, so AllowElement alone decides what can be picked.
            return true;
        }
    }
}
