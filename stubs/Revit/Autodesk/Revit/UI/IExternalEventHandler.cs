// Stand-in for the host (Revit API): the work an external event runs when the host raises it.
namespace Autodesk.Revit.UI
{
    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }
}
