using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// StartSelection takes the UI application; GetSelectedReference has no arguments, so it reads the
/// result of an earlier selection.
/// </summary>
internal interface IReferenceSelector
{
    void StartSelection(UIApplication uiapp);

    Reference GetSelectedReference();
}
