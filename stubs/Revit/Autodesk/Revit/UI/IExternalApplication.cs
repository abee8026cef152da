// Stand-in for the host (Revit API): an application that the host starts and shuts down.
namespace Autodesk.Revit.UI
{
    public interface IExternalApplication
    {
        Result OnShutdown(UIControlledApplication application);

        Result OnStartup(UIControlledApplication application);
    }
}
