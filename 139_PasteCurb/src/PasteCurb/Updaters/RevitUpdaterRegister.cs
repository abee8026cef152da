using Autodesk.Revit.DB;

namespace PasteCurb.Updaters
{
    /// <summary>
    /// Registers the tool's updaters with the host, each with its own trigger.
    /// </summary>
    public static class RevitUpdaterRegister
    {
        public static void Register(IRevitUpdater updater)
        {
            UpdaterRegistry.RegisterUpdater(updater, true);
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), updater.Filter, updater.ChangeType);
        }

        public static void Unregister(IRevitUpdater updater)
        {
            UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
        }

        /// <summary>
        /// The elements an updater still works on: those that resolve and are alive.
        /// </summary>
        public static bool MyFilter(Element element)
        {
            return element != null && element.IsValidObject;
        }
    }
}
