using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Selects the element in the host's active document, so that the user can take it by its grips.
/// </summary>
internal sealed class ElementSelector
{
    public ElementSelector(Element element)
    {
        RevitSession.ActiveUiDocument.Selection.SetElementIds(new List<ElementId> { element.Id });
    }
}
