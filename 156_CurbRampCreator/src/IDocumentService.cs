using Autodesk.Revit.UI;
using CurbRampCreator.Entities;
using CurbRampCreator.Main.Selection;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Runs the four-point pick so that what it changes in the model is undone, and finishes it.
/// </summary>
internal interface IDocumentService
{
    DataFromSelection RunSelection(UIApplication application, SelectionManager selectionManager);
    void FinishSelection();
}
