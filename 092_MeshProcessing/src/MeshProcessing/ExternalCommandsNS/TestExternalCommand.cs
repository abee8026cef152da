/*
 * Resolves a PluginHost and an ApplicationSetup from IoCContainer, gives the host Revit's main
 * window handle, initializes it, then starts the server thread with the UI application.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MeshProcessing.IoCContainerNS;

namespace MeshProcessing.ExternalCommandsNS;

[Transaction(TransactionMode.Manual)]
public class TestExternalCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        var ribbon = IoCContainer.MainResolve<PluginHost>();
        try
        {
            ribbon.MainHandle = commandData.Application.MainWindowHandle;
            ribbon.Initialize();
            IoCContainer.MainResolve<ApplicationSetup>().InitServerThread(commandData.Application);
        }
        catch (Exception e)
        {
            // Exceptions from the try block are shown with their message and stack trace rather
            // than rethrown, so Execute still returns Succeeded.
            var error = new TaskDialog("test")
            {
                MainInstruction = e.Message,
                MainContent = e.StackTrace
            };
            error.Show();
        }
        finally
        {
            // Close and Cleanup run whether or not initialization threw.
            ribbon.Close();
            ribbon.Cleanup();
        }
        return Result.Succeeded;
    }
}
