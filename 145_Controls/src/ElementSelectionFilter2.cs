/*
 * Selection filter that, for each element tested, first refreshes any pending void calculation and
 * reports the cursor position. It then hands the decision to the selection filter factory, and it
 * accepts every reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElementSelectionFilter2 : ISelectionFilter
{      
    private readonly ISelectionFilterFactory _CustomSelectionFilter;
    private readonly IAppLifecycle _AdditionalUtils;   
    private readonly IPointDragHandler _HeightsFacadant;
    public bool AllowElement(Element element)
    {
        if (_HeightsFacadant.IsVoidCalculationNeeded())
        {
            _HeightsFacadant.RecalculateVoidAddition();
        }

        // Cursor.Position is the Windows Forms cursor location in screen coordinates.
        _AdditionalUtils.OnPointChanged(Cursor.Position);
        return _CustomSelectionFilter.CanHighlight(element);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
