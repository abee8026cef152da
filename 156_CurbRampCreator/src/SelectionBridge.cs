using Autodesk.Revit.UI;
using CurbRampCreator.Entities;
using CurbRampCreator.Main.Selection;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Static entry point that hands picking and reset to the selection service.
/// </summary>
internal sealed class SelectionBridge
{
    /// <summary>
    /// Shared across all calls; the pick loop stops when this is true.
    /// </summary>
    public static bool PickFailed;
    public static bool PromptSuppressed;

    public static DataFromSelection PickRampData( UIApplication uiApp, SelectionManager selectionManager )
    {
        var dataFromSelection = ServiceLocator.GetSelectionService().RunSelection( uiApp, selectionManager );
        return dataFromSelection;
    }

    public static void ResetSelection()
    {
        ServiceLocator.GetSelectionService().FinishSelection();
    }
}
