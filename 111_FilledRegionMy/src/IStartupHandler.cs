/*
 * Startup hook with three overloads; the container keeps its implementation as a single instance.
 */
using Autodesk.Revit.ApplicationServices;

internal interface IStartupHandler
{
    void OnStartup(ControlledApplication application);

    void OnStartup(Application application);

    void OnStartup();
}
