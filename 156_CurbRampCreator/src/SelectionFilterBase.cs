using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Makes the pick filter of the four-point mode; AllowElement tests an element on its own.
/// </summary>
internal interface SelectionFilterBase
{
    ISelectionFilter CreateSelectionFilter(UIDocument uiDocument, RampDataProvider rampDataProvider);
    bool AllowElement(Element element);
}
