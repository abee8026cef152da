/*
 * Revit external command that constructs clCheck with the Revit application and this assembly's
 * path, then passes one fixed string to the shell.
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
public class clIdeationPortal : IExternalCommand
{
    private UIApplication uiApplication;
    
    public Result Execute(
              ExternalCommandData commandData,
              ref string message,
              ElementSet elements)
    {
        var clCheck = new clCheck( commandData.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);
        

        
        // UseShellExecute lets the operating system open the string with whatever handler is
        // registered for it.
        Process.Start(new ProcessStartInfo(StringDecoder.jb(1483181840)) { UseShellExecute = true });

        
        return Result.Succeeded;
    }
}
