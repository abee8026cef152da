/*
 * Revit external command that opens a shell target, appending the license email when known, after
 * constructing clCheck twice with the Revit application and this assembly's path, one second
 * apart.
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
public class clHelp : IExternalCommand
{
    private UIApplication uiApplication;
    
    public Result Execute(
              ExternalCommandData commandData,
              ref string message,
              ElementSet elements)
    {
        // Each Sleep blocks Revit's UI thread, so at least two seconds pass before anything opens.
        System.Threading.Thread.Sleep(1000);
            var clCheck = new clCheck( commandData.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);
            System.Threading.Thread.Sleep(1000);
            var clCheck2 = new clCheck( commandData.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);

        
        license.License.ExportState state = license.License.GetState();
        string email = string.Empty;
        // If state or its email is null, email stays empty and only the base string goes to the
        // shell.
        if(!Microsoft.VisualBasic.Information.IsNothing(state) && !Microsoft.VisualBasic.Information.IsNothing(state.email))
        {
            email = StringDecoder.jb(1483181691) + state.email;
        }
        Process.Start(new ProcessStartInfo(StringDecoder.jb(1483181677) + email) { UseShellExecute = true });

        
        return Result.Succeeded;
    }
}
