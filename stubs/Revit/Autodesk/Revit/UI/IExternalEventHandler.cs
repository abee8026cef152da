// Stand-in for the host (Revit API): the work an external event runs when the host is ready.
namespace Autodesk.Revit.UI
{
    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }
}
