// Stand-in for the host (Revit API): what an external event calls when the host raises it.
namespace Autodesk.Revit.UI
{
    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }
}
