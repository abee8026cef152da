/*
 * Revit external command whose Execute returns Result.Succeeded without reading the command data
 * or changing the model.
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
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Environment;
/// <summary>
/// Manual transaction mode means Revit starts no transaction for this command; any model change
/// would have to open its own.
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class clLogout : IExternalCommand
{
    private UIApplication uiApplication;

    public Result Execute(
              ExternalCommandData commandData,
              ref string message,
              ElementSet elements)
    {

        return Result.Succeeded;
    }

    
}
