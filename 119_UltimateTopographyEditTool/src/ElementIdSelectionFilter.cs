using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <inheritdoc />
internal sealed class ElementIdSelectionFilter :  ISelectionFilter{
    private readonly IList<ElementId> _ids;
    
    public ElementIdSelectionFilter(IList<ElementId> ids) {
        _ids = ids;
    }
    public bool AllowElement(Element elem) {
        // List.Contains makes each check linear in the number of ids.
        return _ids.Contains(elem.Id);
    }

    /// <summary>
    /// Any reference is allowed; filtering happens by element only.
    /// </summary>
    public bool AllowReference(Reference reference, XYZ position) {
        return true;
    }
}
