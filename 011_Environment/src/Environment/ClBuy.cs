/*
 * External command that opens a fixed web address through the shell, so the system's default
 * handler for that address opens it, and it always reports success.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Diagnostics;
using Autodesk.Revit.Attributes;

namespace Environment
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class ClBuy : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Process.Start(new ProcessStartInfo("https://www.garvevik.example/contact") { UseShellExecute = true });
            return Result.Succeeded;
        }
    }
}
