/*
 * Revit external command that shell-opens one fixed string and reports success, without
 * constructing clCheck first.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CheckMulti;
using System.Diagnostics;
using WindowLocationProviderNS;
using Application = Autodesk.Revit.ApplicationServices.Application;


namespace Environment;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class clSupport : IExternalCommand
{
    private UIApplication uiApplication;
    

    public Result Execute(
        ExternalCommandData commandData,
        ref string message,
        ElementSet elements)
    {

        // The shell picks the program that opens the string, and Revit does not wait for it.
        Process.Start(new ProcessStartInfo(StringDecoder.jb(1483190243)) { UseShellExecute = true });
        return Result.Succeeded;
    }
}
