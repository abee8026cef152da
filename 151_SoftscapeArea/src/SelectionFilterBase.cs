namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.UI;

/// <summary>
/// Makes the pick filter of the sketch's points (SelectionFilter).
/// </summary>
internal interface SelectionFilterBase
{
    PlanePointSelectionFilter CreatePointFilter(UIDocument uiDocument, IPointSink sink);
}
