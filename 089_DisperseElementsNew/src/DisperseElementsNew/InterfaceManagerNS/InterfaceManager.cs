using Autodesk.Revit.DB;

namespace DisperseElementsNew.InterfaceManagerNS
{
    /// <summary>
    /// Puts a view back to the host's defaults: no view template and no temporary hide or isolate, so
    /// every element of the model shows in it.
    /// </summary>
    public class InterfaceManager : IInterfaceManager
    {
        public void ResetToDefault(View view)
        {
            view.ViewTemplateId = ElementId.InvalidElementId;
            view.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
        }
    }
}
