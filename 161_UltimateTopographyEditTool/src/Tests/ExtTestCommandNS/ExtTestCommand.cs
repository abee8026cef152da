/*
 * Runs the add-in's environment tests as a Revit external command by resolving an ITestManager
 * through IoCContainer.ResolveMain and handing it the running UIApplication. Any exception is
 * caught and shown in a task dialog with its message and stack trace instead of reaching Revit.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tests.TestManagerNS;

namespace UltimateTopographyEditTool.Tests.ExtTestCommandNS;

[Transaction(TransactionMode.Manual)]
public class ExtTestCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        try
        {
            var testManager = IoCContainer.ResolveMain<ITestManager>();
            testManager.Run(commandData.Application);
        }
        catch (Exception ex)
        {
            var td = new TaskDialog("Error")
            {
                MainInstruction = ex.Message,
                MainContent = ex.StackTrace,
                Id = "7552.9587.23064.36387"
            };
            td.Show();
        }

        // Succeeded is returned even after an error, so Revit adds no failure message of its own
        // to the dialog already shown.
        return Result.Succeeded;
    }
}
