/*
 * Contract for startup code that receives Revit's UIControlledApplication. The container maps it
 * to one shared DefaultSettings instance.
 */
using Autodesk.Revit.UI;

internal interface IAppStartup
{
    void OnStartup(UIControlledApplication app);
}
