/*
 * Contract for launching elevation setting by cross line on an application.
 */
using Autodesk.Revit.UI;
namespace ML.Services;

public interface IIsogypsumsCrossLineSetElevationLauncher
{
    void Launch(UIApplication application);
}
