/*
 * Contract for launching the isogypsum cross line tool on an application.
 */
using Autodesk.Revit.UI;
namespace ML.Services;

public interface IIsogypsumsCrossLineLauncher
{
    void Launch(UIApplication application);
}
