/*
 * Startup configuration contract, overloaded for controlled application, application, or neither.
 */
using Autodesk.Revit.ApplicationServices;

internal interface IStartupHandler
{
    void Configure(ControlledApplication application);

    void Configure(Application application);

    void Configure();
}
