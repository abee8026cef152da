using Autodesk.Revit.UI;
using CurbRampCreator.Entities;
using CurbRampCreator.Main.Selection;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The pick loop of the four-point mode.
/// </summary>
internal interface ISelectionStore
{
    DataFromSelection PickRampData(UIApplication uiApp, SelectionManager selectionManager);
}
