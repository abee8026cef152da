/*
 * Revit external command with the same flow as the other portal commands: construct clCheck for
 * this assembly, shell-open one fixed string, report success.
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
public class clLicensePortal : IExternalCommand
{
    private UIApplication uiApplication;
    
    public Result Execute(
              ExternalCommandData commandData,
              ref string message,
              ElementSet elements)
    {
        var clCheck = new clCheck( commandData.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);
        // Process.Start returns before the opened program finishes, so Revit regains control
        // immediately.
        Process.Start(new ProcessStartInfo(StringDecoder.jb(1483181204)) { UseShellExecute = true });
        return Result.Succeeded;
    }
}
