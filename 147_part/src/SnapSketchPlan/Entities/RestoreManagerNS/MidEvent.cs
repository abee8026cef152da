using Autodesk.Revit.UI;

namespace SnapSketchPlan.Entities.RestoreManagerNS
{
    /// <summary>
    /// The middle hop of the restore: MidEventHandler raises it from the host's queue, and it
    /// queues the restore itself, which so runs on a later pass.
    /// </summary>
    internal static class MidEvent
    {
        private static ExternalEvent _returnEvent;

        public static void Raise()
        {
            _returnEvent ??= ExternalEvent.Create(new RestoreEventHandler());
            _returnEvent.Raise();
        }
    }
}
