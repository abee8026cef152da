/*
 * Revit external command whose Execute returns Result.Succeeded at once, with no dialog,
 * transaction or model change.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using license;
using Newtonsoft.Json;
using System;
using System.Windows;
using WindowLocationProviderNS;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Environment;
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class clWhatsNew : IExternalCommand
{
    private UIApplication uiApplication;
    public Result Execute(
             ExternalCommandData commandData,
             ref string message,
             ElementSet elements)
    {
        // Returning Succeeded with message left untouched means Revit shows nothing to the user.
        return Result.Succeeded;
    }

}
