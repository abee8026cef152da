namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// The softscape tool's start, which no part holds: RevitEventBridge.Initialize sets the session up on
/// the command's application and raises the tool's external event, whose handler creates the window's
/// controller and view model there and shows the window (its first request picks an area to edit).
/// </summary>
[Transaction(TransactionMode.Manual)]
public class SoftscapeAreaCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        RevitEventBridge.Initialize(commandData.Application);
        return Result.Succeeded;
    }
}
