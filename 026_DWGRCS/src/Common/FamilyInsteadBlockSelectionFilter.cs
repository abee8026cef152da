/*
 * Picking filter that admits only family instances whose symbol passes Data.IsElementProper. Every
 * reference is rejected, so faces and edges cannot be picked.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace DWGRCS.Common;

class FamilyInsteadBlockSelectionFilter : ISelectionFilter
{
    public FamilyInsteadBlockSelectionFilter()
    {
    }

    public bool AllowElement(Element elem)
    {
        if (!(elem is FamilyInstance fi)) return false;
       return Data.IsElementProper(fi.Symbol);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return false;
    }
}
