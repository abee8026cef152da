using System;

/// <summary>
/// Returns two flags for the application as a single pair.
/// </summary>
internal interface IAppStatus
{
    System.ValueTuple<bool, bool> GetStatus(Autodesk.Revit.UI.UIApplication uiApplication);
}
