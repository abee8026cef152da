/*
 * Allows a command to run only when slopes in the active document are not displayed in degrees. If
 * they are, it asks the user. Unless the user cancels, it opens the Project Units command. It
 * still refuses access, so the command has to be started again after the units change.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class UnitsCommandGate : IAccessChecker
{
    private readonly IWindowFactory windowFactory;

    public UnitsCommandGate(IWindowFactory windowFactory)
    {
        this.windowFactory = windowFactory;
    }

    public bool CanAccess(UIApplication uiApp)
    {
        if (HasSupportedSlopeUnits(uiApp.ActiveUIDocument.Document))
        {
            return true;
        }

        if (AskUser(uiApp).Equals(ChosenOptions.Cancel))
        {
            return false;
        }

        RevitCommandId commandId = RevitCommandId.LookupPostableCommandId(PostableCommand.ProjectUnits);
        // A posted command runs only after the current command ends, which is why access is
        // refused here too.
        uiApp.PostCommand(commandId);
        return false;
    }

    private ChosenOptions AskUser(UIApplication uiApp)
    {
        return windowFactory.CreateWindow(uiApp);
    }

    private bool HasSupportedSlopeUnits(Document doc)
    {
        return !doc.GetUnits().GetFormatOptions(UnitType.UT_Slope).DisplayUnits.Equals(DisplayUnitType.DUT_SLOPE_DEGREES);
    }
}
