// Stand-in for the host (Revit API): the work that an external event runs when the host calls it.
namespace Autodesk.Revit.UI
{
    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }
}
