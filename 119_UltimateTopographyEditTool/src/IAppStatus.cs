using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Returns two flags for the application as a single pair.
/// </summary>
internal interface IAppStatus
{
    System.ValueTuple<bool, bool> GetStatus(Autodesk.Revit.UI.UIApplication uiApplication);
}
