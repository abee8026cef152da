using Autodesk.Revit.UI;
using SnapSketchPlan.IoC;

namespace SnapSketchPlan.Entities.RestoreManagerNS
{
    /// <summary>
    /// Runs the restore of the work plane in the API context, when MidEvent's event fires.
    /// </summary>
    internal sealed class RestoreEventHandler : IExternalEventHandler
    {
        public void Execute(UIApplication uiapp)
        {
            IoCContainer.ResolveMain<IRestoreManager>().Restore();
        }

        public string GetName()
        {
            return nameof(RestoreEventHandler);
        }
    }
}
