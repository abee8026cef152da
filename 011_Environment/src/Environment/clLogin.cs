/*
 * Revit external command whose Execute does nothing but return Result.Succeeded; no Revit
 * transaction is opened.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CheckMulti;
using license;
using Newtonsoft.Json;
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using WindowLocationProviderNS;

namespace Environment;
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class clLogin : IExternalCommand
{
    private UIApplication uiApplication;

    public Result Execute(
              ExternalCommandData commandData,
              ref string message,
              ElementSet elements)
    {
        // Reporting Succeeded tells Revit the command completed, so no error message is shown.
        return Result.Succeeded;
    }

    
}
