/*
 * Tracks whether a synchronise-with-central is in progress, so updaters can read
 * IsSynchronisationActive and skip work during it. Register resets the flag and hooks two
 * application events: the synchronising event sets it to true and the synchronised event sets it
 * back to false. Unregister must get the same application to detach the same handlers.
 */
using Autodesk.Revit.UI;

namespace RevitSectionPropertyLines.Entities.SynchronisationManagerNS
{
    public class SynchronisationManager : ISynchronisationManager
    {
        private bool isSynchronising;

        public SynchronisationManager()
        {
        }

        public bool IsSynchronisationActive => isSynchronising;

        private void SetSynchronising(bool isSynchronising)
        {
            this.isSynchronising = isSynchronising;
        }

        public void Register(UIControlledApplication uiControlledApplication)
        {
            // Starts from false so a fresh registration never leaves the updaters blocked.
            SetSynchronising(false);
            uiControlledApplication.ControlledApplication.DocumentSynchronizingWithCentral += EventOnSynchronizingStarted;
            uiControlledApplication.ControlledApplication.DocumentSynchronizedWithCentral += EventOnSynchronized;
        }

        private void EventOnSynchronized(object? sender,
            Autodesk.Revit.DB.Events.DocumentSynchronizedWithCentralEventArgs e)
        {
            SetSynchronising(false);
        }

        private void EventOnSynchronizingStarted(object? sender,
            Autodesk.Revit.DB.Events.DocumentSynchronizingWithCentralEventArgs e)
        {
            SetSynchronising(true);
        }

        public void Unregister(UIControlledApplication uiControlledApplication)
        {
            uiControlledApplication.ControlledApplication.DocumentSynchronizingWithCentral -= EventOnSynchronizingStarted;
            uiControlledApplication.ControlledApplication.DocumentSynchronizedWithCentral -= EventOnSynchronized;
        }
    }
}
